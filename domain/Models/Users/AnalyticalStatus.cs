/*
 * A user status of a tenant.
 */
namespace CYVITIX.Analytics.Domain.Models.Users;

public class AnalyticalStatus
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
}
