/*
 * Finds a tenant's most used bookmarks over a date range.
 */
namespace CYVITIX.Analytics.Domain.Queries.Bookmarks;

public interface ITrendingBookmarkQuery
{
    Task<Dictionary<string, long>> GetTrendingBookmarksAsync(string tenantCode, DateTime from, DateTime to,
        CancellationToken cancellationToken = default);
}
