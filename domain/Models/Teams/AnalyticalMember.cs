/*
 * A user's membership of a team, with the user's role in it.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;

namespace CYVITIX.Analytics.Domain.Models.Teams;

public class AnalyticalMember
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public string TeamId { get; set; }
    public AnalyticalTeam Team { get; set; }
    public string UserId { get; set; }
    public TeamRoleType Role { get; set; }
}
