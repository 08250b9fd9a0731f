/*
 * Stand-in for the enums of CYVITIX.Service.Datastore.Postgres, a package that NuGet does not
 * serve. Each has a few members; ContactType holds Lead and Contact, the names the SQL compares.
 */
namespace CYVITIX.Service.Datastore.Postgres.Enums;

public enum AuditEventType { Created, Updated, Deleted }

public enum ContactType { Contact, Lead, Customer }

public enum DiallingPreference { Manual, Preview, Predictive }

public enum PhoneInsightStatus { Unknown, Valid, Invalid }

public enum TeamRoleType { Member, Manager }

public enum CallMedium { Phone, Mobile, Web }
