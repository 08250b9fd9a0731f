/*
 * Counts the leads and contacts that a campaign's call events reached.
 */
namespace CYVITIX.Analytics.Domain.Queries.CallEvents;

public interface IAnalyticalCallEventQuery
{
    Task<int> CountCampaignLeadsAsync(string tenantCode, string campaignId, CancellationToken cancellationToken = default);

    Task<int> CountCampaignLeadsAsync(string tenantCode, string campaignId, string userId, CancellationToken cancellationToken = default);
}
