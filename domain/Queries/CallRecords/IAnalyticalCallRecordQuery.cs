/*
 * Reporting over a tenant's call records: a team's calls in a window, and counts of opportunities,
 * leads and calls.
 */
using CYVITIX.Analytics.Domain.Models.CallRecords;

namespace CYVITIX.Analytics.Domain.Queries.CallRecords;

public interface IAnalyticalCallRecordQuery
{
    /// <summary>
    /// Expected to return the team's calls created from from inclusive up to to exclusive, with
    /// their AuditEvents loaded.
    /// </summary>
    Task<AnalyticalCallRecord[]> FindInDuration(string tenantCode, DateTime from, DateTime to, string teamId, CancellationToken cancellationToken = default);

    /// <summary>
    /// These counts add up Opportunity action items, not calls, over a range inclusive at both
    /// ends, so one call with two such items counts 2.
    /// </summary>
    Task<int> CountUserOpportunitiesAsync(string tenantCode, string userId, DateTime from, DateTime to, CancellationToken cancellationToken = default);

    Task<int> CountUserOpportunitiesAsync(string tenantCode, string userId, string teamId, DateTime from, DateTime to, CancellationToken cancellationToken = default);

    Task<int> CountTeamOpportunitiesAsync(string tenantCode, string teamId, DateTime from, DateTime to, CancellationToken cancellationToken = default);

    /// <summary>
    /// The campaign overloads take no date range.
    /// </summary>
    Task<int> CountOpportunitiesAsync(string tenantCode, string campaignId, CancellationToken cancellationToken = default);

    Task<int> CountOpportunitiesAsync(string tenantCode, string campaignId, string userId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Null teamId takes the whole tenant; a teamId also takes calls made by the team's members
    /// under another team. Empty arrays and an empty userId apply no filter.
    /// </summary>
    Task<int> CountTeamOpportunitiesAsync(string tenantCode, string teamId, DateTime from, DateTime to, string userId,
        string[] keywords, string[] accountIds, string[] bookmarkIds, string[] callMediums, string[] callDirections,
        string[] callStatuses, CancellationToken cancellationToken = default);

    /// <summary>
    /// Distinct contacts of type Lead or Contact reached in the inclusive range.
    /// </summary>
    Task<int> CountLeadsByTeamIdAsync(string tenantCode, string teamId, DateTime from, DateTime to, CancellationToken cancellationToken = default);

    Task<int> CountLeadsByUserIdAsync(string tenantCode, string userId, DateTime from, DateTime to, CancellationToken cancellationToken = default);

    Task<int> CountTotalCallsMadeAsync(string tenantCode, string teamId, DateTime from, DateTime to, string userId,
        string[] keywords, string[] accountIds, string[] bookmarkIds, string[] callMediums, string[] callDirections,
        string[] callStatuses, CancellationToken cancellationToken);
}
