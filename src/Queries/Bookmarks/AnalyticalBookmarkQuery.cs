/*
 * Declares a bookmark query type whose behaviour comes entirely from its base entity query, built
 * over the analytics context.
 */
using ServiceRegister;

using CYVITIX.Analytics.Domain.Queries.Bookmarks;
using AnalyticalBookmarkModel = CYVITIX.Analytics.Domain.Models.Bookmarks.AnalyticalBookmark;

namespace CYVITIX.Analytics.Persistence.Queries.Bookmarks;

[ScopedService(false)]
public class AnalyticalBookmarkQuery : EntityQuery<AnalyticalBookmarkModel>, IAnalyticalBookmarkQuery
{
    public AnalyticalBookmarkQuery(AnalyticsContext context) : base(context) { }
}
