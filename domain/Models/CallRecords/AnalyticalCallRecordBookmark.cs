/*
 * A bookmark template set on a call record.
 */
namespace CYVITIX.Analytics.Domain.Models.CallRecords;

public class AnalyticalCallRecordBookmark
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string CallRecordId { get; set; }
    public AnalyticalCallRecord CallRecord { get; set; }
    public string BookmarkTemplateId { get; set; }
}
