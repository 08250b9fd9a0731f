/*
 * One user's call insights and statuses for one date.
 */
using CYVITIX.Service.Datastore.Postgres.Models.Insights;
using CYVITIX.Service.Datastore.Postgres.Models.User;

namespace CYVITIX.Analytics.Domain.Models.Insights;

/// <summary>
/// The persistence test expects a second insight for the same UserId and Date to be refused, even
/// when its Id and TenantCode differ.
/// </summary>
public class DailyUserInsight
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string UserId { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Expected to read back non-null even when saved as null.
    /// </summary>
    public CallInsights InboundCallInsight { get; set; }
    public CallInsights OutboundCallInsight { get; set; }
    public List<UserStatus> UserStatuses { get; set; }
}
