/*
 * A call event of a campaign: a user reaching a contact.
 */
namespace CYVITIX.Analytics.Domain.Models.CallEvents;

public class AnalyticalCallEvent
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string CampaignId { get; set; }
    public string ContactId { get; set; }
    public string UserId { get; set; }
}
