/*
 * A calling campaign of a tenant and the users assigned to it.
 */
using CYVITIX.Service.Datastore.Postgres.Enums;
using CYVITIX.Service.Datastore.Postgres.Models.Campaign;
using cyvitix.analytics.domain.Enums;

namespace CYVITIX.Analytics.Domain.Models.Campaigns;

public class AnalyticalCampaign
{
    public string Id { get; set; }
    public string TenantCode { get; set; }
    public DiallingPreference DiallingPreference { get; set; }
    public Priority Priority { get; set; }
    public Assignee[] Assignees { get; set; }
}
