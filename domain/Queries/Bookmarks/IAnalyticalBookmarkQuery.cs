/*
 * Reads a tenant's bookmarks.
 */
using CYVITIX.Analytics.Domain.Models.Bookmarks;

namespace CYVITIX.Analytics.Domain.Queries.Bookmarks;

/// <summary>
/// Adds no members: bookmarks are read only through FindAllAsync.
/// </summary>
public interface IAnalyticalBookmarkQuery : IEntityQuery<AnalyticalBookmark>
{
}
