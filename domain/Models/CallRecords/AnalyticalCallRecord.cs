/*
 * A call made or taken by a user of a tenant, with the events, action items, audit events and
 * bookmarks recorded on it.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;
using CYVITIX.Service.Datastore.Postgres.Models.Call;

namespace CYVITIX.Analytics.Domain.Models.CallRecords;

public class AnalyticalCallRecord
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string UserId { get; set; }
    public string TeamId { get; set; }
    public string ContactId { get; set; }
    public string CallCampaignId { get; set; }
    public ContactType ContactType { get; set; }
    public string Status { get; set; }
    public string CallMedium { get; set; }
    public string CallDirection { get; set; }
    public DateTime CreatedDate { get; set; }
    public List<CallProgressEvent> CallEvents { get; set; }
    public List<AnalyticalActionItem> ActionItems { get; set; }
    public List<AnalyticalAuditEvent> AuditEvents { get; set; }
    public List<AnalyticalCallRecordBookmark> Bookmarks { get; set; }
}
