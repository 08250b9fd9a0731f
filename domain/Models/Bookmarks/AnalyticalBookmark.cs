/*
 * A bookmark of a tenant.
 */
namespace CYVITIX.Analytics.Domain.Models.Bookmarks;

public class AnalyticalBookmark
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
}
