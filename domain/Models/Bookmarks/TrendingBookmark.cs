/*
 * How often a bookmark was used on one date.
 */
namespace CYVITIX.Analytics.Domain.Models.Bookmarks;

public class TrendingBookmark
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string BookmarkId { get; set; }
    public DateTime Date { get; set; }
    public long Count { get; set; }
}
