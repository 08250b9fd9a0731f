/*
 * Returns one tenant's fifteen bookmarks with the highest summed counts over a date range, keyed
 * by bookmark id, by querying the TrendingBookmark set reached through the inherited Context.
 */
using Microsoft.EntityFrameworkCore;
using ServiceRegister;
using CYVITIX.Analytics.Domain.Models.Bookmarks;
using CYVITIX.Analytics.Domain.Queries;
using CYVITIX.Analytics.Domain.Queries.Bookmarks;

namespace CYVITIX.Analytics.Persistence.Queries.Bookmarks;

[ScopedService(false)]
public class TrendingBookmarkQuery : EntityQuery<TrendingBookmark>, ITrendingBookmarkQuery
{
    public TrendingBookmarkQuery(AnalyticsContext context)
        : base(context)
    {
    }

    public Task<Dictionary<string, long>> GetTrendingBookmarksAsync(string tenantCode, DateTime from, DateTime to,
        CancellationToken cancellationToken = default)
    {
        // Both bounds are cut to midnight and compared inclusively, so 3 May 14:00 to 5 May 09:00
        // covers rows dated 3, 4 and 5 May; grouping makes each BookmarkId a unique dictionary
        // key.
        return Context.Set<TrendingBookmark>()
            .Where(b => b.TenantCode == tenantCode && b.Date >= from.Date && b.Date <= to.Date)
            .GroupBy(b => new { b.BookmarkId })
            .Select(b => new
            {
                b.Key.BookmarkId,
                Count = b.Sum(p => p.Count),
            })
            .OrderByDescending(b => b.Count)
            .Take(15)
            .ToDictionaryAsync(k => k.BookmarkId, v => v.Count, cancellationToken);
    }
}
