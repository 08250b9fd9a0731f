/*
 * An action item raised on a call record, such as an Opportunity.
 */
namespace CYVITIX.Analytics.Domain.Models.CallRecords;

public class AnalyticalActionItem
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string CallRecordId { get; set; }
    public AnalyticalCallRecord CallRecord { get; set; }
    public string ActionType { get; set; }
}
