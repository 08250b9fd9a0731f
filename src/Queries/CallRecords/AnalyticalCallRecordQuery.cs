/*
 * Answers reporting questions about one tenant's call records: it lists a team's records in a time
 * window together with their audit events, and it counts opportunity action items, distinct leads
 * and total calls by user, team or campaign. The simple counts are LINQ queries that EF Core
 * translates to SQL without change tracking. The filtered counts build raw SQL text piece by
 * piece, adding a join and a bound parameter only for each filter the caller supplies. Every query
 * filters by tenant code, and the methods share no state beyond the context passed to the
 * constructor.
 */
using System;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ServiceRegister;
using Npgsql;
using System.Text;

using CYVITIX.Analytics.Domain.Queries.CallRecords;
using AnalyticalCallRecordModel = CYVITIX.Analytics.Domain.Models.CallRecords.AnalyticalCallRecord;

namespace CYVITIX.Analytics.Persistence.Queries.CallRecords;

[ScopedService(false)]
public class AnalyticalCallRecordQuery : EntityQuery<AnalyticalCallRecordModel>, IAnalyticalCallRecordQuery
{
    public AnalyticalCallRecordQuery(AnalyticsContext context) : base(context) { }

    /// <summary>
    /// The window is half-open: from is inclusive and to is exclusive. The count methods below
    /// differ, because they include records created exactly at to. Include loads each record's
    /// audit events together with the records, so callers need no further round trip.
    /// </summary>
    public Task<AnalyticalCallRecordModel[]> FindInDuration(string tenantCode, DateTime from, DateTime to, string teamId, CancellationToken cancellationToken = default)
        => Context.CallRecords
            .AsNoTracking()
            .Where(cr => cr.CreatedDate >= from 
                && cr.CreatedDate < to
                && cr.TeamId == teamId
                && cr.TenantCode == tenantCode)
            .Include(cr => cr.AuditEvents)
            .ToArrayAsync(cancellationToken);


    /// <summary>
    /// Counts action items, not call records: SelectMany flattens the action items of every
    /// matching record, so one call with two Opportunity items adds 2. The date range is inclusive
    /// at both ends.
    /// </summary>
    public Task<int> CountUserOpportunitiesAsync(string tenantCode, string userId, DateTime from, DateTime to, CancellationToken cancellationToken = default)
        => Context.CallRecords
            .AsNoTracking()
            .Where(cr => cr.UserId == userId
                && cr.TenantCode == tenantCode
                && cr.CreatedDate >= from
                && cr.CreatedDate <= to)
            .SelectMany(cr => cr.ActionItems)
            .Where(ai => ai.ActionType == "Opportunity")
            .CountAsync(cancellationToken);

    /// <summary>
    /// Same as the overload above, but the record's team id must also match, so the user's records
    /// for other teams are left out.
    /// </summary>
    public Task<int> CountUserOpportunitiesAsync(string tenantCode, string userId, string teamId, DateTime from, DateTime to, CancellationToken cancellationToken = default)
        => Context.CallRecords
            .AsNoTracking()
            .Where(cr => cr.TeamId == teamId
                    && cr.UserId == userId
                    && cr.TenantCode == tenantCode
                    && cr.CreatedDate >= from
                    && cr.CreatedDate <= to)
            .SelectMany(cr => cr.ActionItems)
            .Where(ai => ai.ActionType == "Opportunity")
            .CountAsync(cancellationToken);
    
    /// <summary>
    /// Matches only on the team id stored on the record. The filtered overload below also counts
    /// calls by team members.
    /// </summary>
    public Task<int> CountTeamOpportunitiesAsync(string tenantCode, string teamId, DateTime from, DateTime to, CancellationToken cancellationToken = default)
        => Context.CallRecords
            .AsNoTracking()
            .Where(cr => cr.TeamId == teamId
                && cr.TenantCode == tenantCode
                && cr.CreatedDate >= from
                && cr.CreatedDate <= to)
            .SelectMany(cr => cr.ActionItems)
            .Where(ai => ai.ActionType == "Opportunity")
            .CountAsync(cancellationToken);

    /// <summary>
    /// Campaign counts take no date range, so they cover every record of the campaign in the
    /// tenant.
    /// </summary>
    public Task<int> CountOpportunitiesAsync(string tenantCode, string campaignId, CancellationToken cancellationToken = default)
        => Context.CallRecords
            .AsNoTracking()
            .Where(cr => cr.CallCampaignId == campaignId
                && cr.TenantCode == tenantCode)
            .SelectMany(cr => cr.ActionItems)
            .Where(ai => ai.ActionType == "Opportunity")
            .CountAsync(cancellationToken);

    public Task<int> CountOpportunitiesAsync(string tenantCode, string campaignId, string userId, CancellationToken cancellationToken = default)
       => Context.CallRecords
           .AsNoTracking()
           .Where(cr => cr.CallCampaignId == campaignId
               && cr.TenantCode == tenantCode
               && cr.UserId == userId)
           .SelectMany(cr => cr.ActionItems)
           .Where(ai => ai.ActionType == "Opportunity")
           .CountAsync(cancellationToken);

    /// <summary>
    /// Appends SQL fragments in a fixed order: the base select with the Opportunity join, the
    /// optional joins, the tenant and date conditions, then one condition per supplied filter. A
    /// null or empty array, or a null or empty string, leaves its filter out entirely. Each value
    /// is sent as an NpgsqlParameter rather than as text in the SQL. Rows are counted after the
    /// joins, so one record with two Opportunity items counts twice.
    /// </summary>
    public Task<int> CountTeamOpportunitiesAsync(
        string tenantCode,
        string teamId,
        DateTime from,
        DateTime to,
        string userId,
        string[] keywords,
        string[] accountIds,
        string[] bookmarkIds,
        string[] callMediums,
        string[] callDirections,
        string[] callStatuses,
        CancellationToken cancellationToken = default)
    {
        var query = new StringBuilder(@"SELECT 1 FROM call_records cr JOIN action_items ai ON ai.tenant_code = cr.tenant_code AND ai.call_record_id = cr.id AND ai.action_type = 'Opportunity'");

        // The contacts join is added when either the keyword filter or the account filter is set,
        // because both conditions read columns of c.
        if ((accountIds != null && accountIds.Any()) || (keywords != null && keywords.Any()))
        {
            query.Append(@"JOIN contacts c ON c.tenant_code = cr.tenant_code AND c.id = cr.contact_id ");
        }

        // Each matching bookmark row yields its own joined row, so a record with two matching
        // bookmark templates is counted twice.
        if (bookmarkIds != null && bookmarkIds.Any())
        {
            query.Append(@"JOIN bookmark_templates crb ON crb.tenant_code = cr.tenant_code AND crb.call_record_id = cr.id ");
        }

        var tenantCodeParam = new NpgsqlParameter("tenant_code", tenantCode);
        var fromParam = new NpgsqlParameter("from", from);
        var toParam = new NpgsqlParameter("to", to);

        var sqlParameters = new List<NpgsqlParameter> { tenantCodeParam, fromParam, toParam };

        query.Append(@"AND cr.tenant_code = @tenant_code
                    AND cr.created_date >= @from 
                    AND cr.created_date <= @to ");

        // A team id matches records tagged with that team or made by any user listed for it in
        // team_members. A member's calls for other teams are therefore included.
        if (!string.IsNullOrEmpty(teamId))
        {
            var teamIdParam = new NpgsqlParameter("team_id", teamId);
            sqlParameters.Add(teamIdParam);

            query.Append(@"AND (cr.team_id = @team_id 
                        OR cr.user_id in (SELECT user_id FROM team_members tm WHERE tm.team_id = @team_id)) ");
        }

        // When both a team and a user are given, both conditions must hold, so the count is the
        // user's calls within the team scope above.
        if (!string.IsNullOrEmpty(userId))
        {
            var userIdParam = new NpgsqlParameter("userId", userId);
            sqlParameters.Add(userIdParam);

            query.Append(@"AND cr.user_id = @userId ");
        }

        // Keywords are matched with LIKE against the first or last name, so callers supply their
        // own % wildcards. A keyword without them matches only an exact name, and PostgreSQL's
        // LIKE is case-sensitive.
        if (keywords != null && keywords.Any())
        {
            var keywordsParam = new NpgsqlParameter("keywords", keywords);
            sqlParameters.Add(keywordsParam);

            query.Append("AND (c.first_name LIKE ANY (@keywords) ");
            query.Append("OR c.last_name LIKE ANY (@keywords)) ");
        }

        if (accountIds != null && accountIds.Any())
        {
            var accIdsParam = new NpgsqlParameter("@accountIds", accountIds);
            sqlParameters.Add(accIdsParam);

            query.Append("AND c.account_id = ANY(@accountIds) ");
        }

        if (bookmarkIds != null && bookmarkIds.Any())
        {
            var bookmarkIdsParam = new NpgsqlParameter("bookmarkIds", bookmarkIds);
            sqlParameters.Add(bookmarkIdsParam);

            query.Append("AND crb.bookmark_template_id =  ANY(@bookmarkIds) ");
        }

        // The medium, direction and status filters each take a list. The string arrays bind as
        // PostgreSQL text arrays, and = ANY keeps a record whose column equals any entry.
        if (callMediums != null && callMediums.Any())
        {
            var callMediumParam = new NpgsqlParameter("callMedium", callMediums);
            sqlParameters.Add(callMediumParam);

            query.Append("AND cr.call_medium = ANY(@callMedium) ");
        }

        if (callDirections != null && callDirections.Any())
        {
            var callDirectionParam = new NpgsqlParameter("callDirections", callDirections);
            sqlParameters.Add(callDirectionParam);

            query.Append("AND cr.call_direction = ANY(@callDirections) ");
        }

        if (callStatuses != null && callStatuses.Any())
        {
            var statusParam = new NpgsqlParameter("callStatuses", callStatuses);
            sqlParameters.Add(statusParam);

            query.Append("AND cr.status = ANY(@callStatuses) ");
        }


        // The raw text is mapped onto the CallRecords set and CountAsync is composed over it, so
        // the database returns only the row count.
        return Context.CallRecords
            .FromSqlRaw(query.ToString(), sqlParameters.ToArray())
            .CountAsync(cancellationToken);
    }

    /// <summary>
    /// Counts distinct contacts of type Lead or Contact reached by a team's calls in the inclusive
    /// date range. GROUP BY contact id leaves one row per contact, so ten calls to three contacts
    /// give 3.
    /// </summary>
    public Task<int> CountLeadsByTeamIdAsync(
        string tenantCode,
        string teamId,
        DateTime from,
        DateTime to,
        CancellationToken cancellationToken = default)
    {
        // FromSqlInterpolated turns each interpolated value of a FormattableString into a
        // parameter. The variable must stay typed as FormattableString, because assigning it to
        // string would put the values into the SQL text.
        FormattableString queryString = $@"
                    SELECT 1
                    FROM call_records cr
                    JOIN contacts c ON c.tenant_code = cr.tenant_code AND c.id = cr.contact_id
                    WHERE c.contact_type IN ('Lead', 'Contact')
                    AND cr.tenant_code = {tenantCode}
                    AND cr.team_id = {teamId}
                    AND cr.created_date >= {from}
                    AND cr.created_date <= {to}
                    GROUP BY cr.contact_id";

        return Context.CallRecords
            .FromSqlInterpolated(queryString)
            .CountAsync(cancellationToken);
    }

    /// <summary>
    /// Same count as the team version, but scoped to calls made by one user regardless of team.
    /// </summary>
    public Task<int> CountLeadsByUserIdAsync(
        string tenantCode,
        string userId,
        DateTime from,
        DateTime to,
        CancellationToken cancellationToken = default)
    {
        FormattableString queryString = $@"
                    SELECT 1
                    FROM call_records cr
                    JOIN contacts c ON c.tenant_code = cr.tenant_code AND c.id = cr.contact_id
                    WHERE c.contact_type IN ('Lead', 'Contact')
                    AND cr.tenant_code = {tenantCode}
                    AND cr.user_id = {userId}
                    AND cr.created_date >= {from}
                    AND cr.created_date <= {to}
                    GROUP BY cr.contact_id";

        return Context.CallRecords
            .FromSqlInterpolated(queryString)
            .CountAsync(cancellationToken);
    }

    /// <summary>
    /// Counts call records that pass the same optional filters as the filtered opportunity count,
    /// without the action item join, so each record counts once unless a bookmark join repeats it.
    /// The contact and bookmark joins match on tenant code, as in the opportunity count.
    /// </summary>
    public Task<int> CountTotalCallsMadeAsync(
        string tenantCode, 
        string teamId, 
        DateTime from,
        DateTime to, 
        string userId,
        string[] keywords,
        string[] accountIds,
        string[] bookmarkIds,
        string[] callMediums,
        string[] callDirections,
        string[] callStatuses,
        CancellationToken cancellationToken)
    {
        var query = new StringBuilder(@"SELECT 1 FROM call_records cr ");

        if ((accountIds != null && accountIds.Any()) || (keywords != null && keywords.Any()))
        {
            query.Append(@"JOIN contacts c ON c.tenant_code = cr.tenant_code AND c.id = cr.contact_id ");
        }

        if (bookmarkIds != null && bookmarkIds.Any())
        {
            query.Append(@"JOIN bookmark_templates crb ON crb.tenant_code = cr.tenant_code AND crb.call_record_id = cr.id ");
        }

        var tenantCodeParam = new NpgsqlParameter("tenantCode", tenantCode);
        var fromParam = new NpgsqlParameter("from", from);
        var toParam = new NpgsqlParameter("to", to);

        var sqlParameters = new List<NpgsqlParameter> { tenantCodeParam, fromParam, toParam };

        // The fixed conditions open the WHERE clause, so every optional filter after them can
        // begin with AND.
        query.Append(@"WHERE cr.tenant_code = @tenantCode
                    AND cr.created_date >= @from
                    AND cr.created_date <= @to ");

        if (!string.IsNullOrEmpty(teamId))
        {
            var teamIdParam = new NpgsqlParameter("teamId", teamId);
            sqlParameters.Add(teamIdParam);

            query.Append(@"AND (cr.team_id = @teamId 
                        OR cr.user_id in (SELECT user_id FROM team_members tm WHERE tm.team_id = @teamId)) ");
        }

        if (!string.IsNullOrEmpty(userId))
        {
            var userIdParam = new NpgsqlParameter("userId", userId);
            sqlParameters.Add(userIdParam);

            query.Append(@"AND cr.user_id = @userId ");
        }

        if (keywords != null && keywords.Any())
        {
            var keywordsParam = new NpgsqlParameter("keywords", keywords);
            sqlParameters.Add(keywordsParam);

            query.Append("AND (c.first_name LIKE ANY (@keywords) OR c.last_name LIKE ANY (@keywords)) ");
        }

        if (accountIds != null && accountIds.Any())
        {
            var accIdsParam = new NpgsqlParameter("@accountIds", accountIds);
            sqlParameters.Add(accIdsParam);

            query.Append("AND c.account_id = ANY(@accountIds) ");
        }

        if (bookmarkIds != null && bookmarkIds.Any())
        {
            var bookmarkIdsParam = new NpgsqlParameter("bookmarkIds", bookmarkIds);
            sqlParameters.Add(bookmarkIdsParam);

            query.Append("AND crb.bookmark_template_id =  ANY(@bookmarkIds) ");
        }

        if (callMediums != null && callMediums.Any())
        {
            var callMediumParam = new NpgsqlParameter("callMedium", callMediums);
            sqlParameters.Add(callMediumParam);

            query.Append("AND cr.call_medium = ANY(@callMedium) ");
        }

        if (callDirections != null && callDirections.Any())
        {
            var callDirectionParam = new NpgsqlParameter("callDirections", callDirections);
            sqlParameters.Add(callDirectionParam);

            query.Append("AND cr.call_direction = ANY(@callDirections) ");
        }

        if (callStatuses != null && callStatuses.Any())
        {
            var statusParam = new NpgsqlParameter("callStatuses", callStatuses);
            sqlParameters.Add(statusParam);

            query.Append("AND cr.status = ANY(@callStatuses) ");
        }

        // With no optional filters, the result is every record of the tenant in the range.
        return Context.CallRecords
            .FromSqlRaw(query.ToString(), sqlParameters.ToArray())
            .CountAsync(cancellationToken);
    }
}
