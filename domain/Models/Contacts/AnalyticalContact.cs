/*
 * A person a tenant calls: a lead, a contact or another type.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Domain.Models.Contacts;

public class AnalyticalContact
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public ContactType ContactType { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string AccountId { get; set; }
    public bool IsDeleted { get; set; }
}
