/*
 * Counts the distinct lead or contact records reached by a campaign's call events, optionally
 * narrowed to one user. Each method builds a composite format string with positional placeholders,
 * and FromSqlInterpolated sends each argument as a database parameter. The tenant code is passed
 * twice because it filters both the joined contacts and the events. Grouping by contact id makes
 * each contact count once however many events point at it, and deleted contacts are excluded.
 */
using Microsoft.EntityFrameworkCore;
using ServiceRegister;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;

using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Analytics.Domain.Queries.CallEvents;
using AnalyticalCallEventModel = CYVITIX.Analytics.Domain.Models.CallEvents.AnalyticalCallEvent;

namespace CYVITIX.Analytics.Persistence.Queries.CallEvents;

[ScopedService(false)]
public class AnalyticalCallEventQuery : EntityQuery<AnalyticalCallEventModel>, IAnalyticalCallEventQuery
{
    public AnalyticalCallEventQuery(AnalyticsContext context) : base(context) { }

    public Task<int> CountCampaignLeadsAsync(string tenantCode, string campaignId, CancellationToken cancellationToken = default)
    {
        var countingQuery = FormattableStringFactory.Create(@"
                SELECT con.id
                FROM call_events ce
                JOIN contacts con ON con.id = ce.contact_id AND con.tenant_code = {0}
                WHERE ce.campaign_id = {1}
                AND ce.tenant_code = {2}
                AND NOT con.is_deleted
                AND (con.contact_type = 'Contact' OR con.contact_type = 'Lead')
                GROUP BY con.id, con.tenant_code"
                , tenantCode, campaignId, tenantCode);

        // CountAsync is composed over the raw SQL, so the result is the number of grouped rows:
        // five events on two contacts give 2.
        return Context.Set<AnalyticalContact>()
            .FromSqlInterpolated(countingQuery)
            .CountAsync(cancellationToken);
    }

    /// <summary>
    /// Adds a user filter on the events, so a contact counts only if one of this user's events in
    /// the campaign reached it.
    /// </summary>
    public Task<int> CountCampaignLeadsAsync(string tenantCode, string campaignId, string userId, CancellationToken cancellationToken = default)
    {
        var countingQuery = FormattableStringFactory.Create(@"
                SELECT con.id
                FROM call_events ce
                JOIN contacts con ON con.id = ce.contact_id AND con.tenant_code = {0}
                WHERE ce.campaign_id = {1}
                AND ce.tenant_code = {2}
                AND ce.user_id = {3}
                AND NOT con.is_deleted
                AND (con.contact_type = 'Contact' OR con.contact_type = 'Lead')
                GROUP BY con.id, con.tenant_code"
            , tenantCode, campaignId, tenantCode, userId);

        return Context.Set<AnalyticalContact>()
            .FromSqlInterpolated(countingQuery)
            .CountAsync(cancellationToken);
    }
}
