/*
 * A team of users of a tenant.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Domain.Models.Teams;

public class AnalyticalTeam
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public CallMedium DeviceType { get; set; }
    public List<AnalyticalMember> Members { get; set; }
}
