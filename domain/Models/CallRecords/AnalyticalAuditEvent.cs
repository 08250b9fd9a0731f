/*
 * An audit event of a call record.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Domain.Models.CallRecords;

public class AnalyticalAuditEvent
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string CallRecordId { get; set; }
    public AnalyticalCallRecord CallRecord { get; set; }
    /// <summary>
    /// Saved as the member name, not a number: the persistence test reads "Updated" back as text
    /// from column audit_event_type.
    /// </summary>
    public AuditEventType AuditEventType { get; set; }
}
