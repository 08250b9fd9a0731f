/*
 * A team's calls in a window, and the opportunity, lead and call counts over call records.
 */
using CYVITIX.Analytics.Domain.Models.CallRecords;
using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Analytics.Domain.Models.Teams;
using CYVITIX.Analytics.Persistence.Queries.CallRecords;
using CYVITIX.Service.Datastore.Postgres.Enums;
using static CYVITIX.Analytics.Persistence.Tests.Database;

namespace CYVITIX.Analytics.Persistence.Tests;

/// <summary>
/// All methods share one database through the class fixture, so each seeds under its own tenant
/// codes.
/// </summary>
public class CallRecordQueryTests : IClassFixture<Database>
{
    /// <summary>
    /// Ten days after From, inside every range these tests use.
    /// </summary>
    static readonly DateTime Middle = From.AddDays(10);

    readonly Database db;

    public CallRecordQueryTests(Database db) => this.db = db;

    /// <summary>
    /// Action item ids are the call id followed by the item's position, so call 1 with two items
    /// gets 10 and 11.
    /// </summary>
    static AnalyticalCallRecord Call(string id, string tenant, string team, string user, DateTime created, params string[] actions)
        => new()
        {
            Id = id, TenantCode = tenant, TeamId = team, UserId = user, CreatedDate = created,
            ActionItems = actions.Select((type, i) => new AnalyticalActionItem { Id = id + i, ActionType = type }).ToList()
        };

    AnalyticalCallRecordQuery NewQuery() => new(db.NewContext());

    [Fact]
    public async Task FindInDuration_returns_a_teams_calls_from_inclusive_to_exclusive_with_audit_events()
    {
        var atFrom = Call("from", "window", "T", "u", From);
        atFrom.AuditEvents = [new() { Id = "1" }, new() { Id = "2" }];
        // The call at To falls outside the exclusive end, the T2 call is another team's, and the
        // last reuses id from under another tenant.
        db.Save(atFrom, Call("to", "window", "T", "u", To), Call("team", "window", "T2", "u", Middle),
            Call("from", "window-other", "T", "u", From));

        var records = await NewQuery().FindInDuration("window", From, To, "T");

        // Both audit events are expected to come back with the call.
        Assert.Equal(("from", "window", 2), (records.Single().Id, records.Single().TenantCode, records.Single().AuditEvents.Count));
    }

    [Fact]
    public async Task Opportunity_counts_take_opportunity_items_in_an_inclusive_range()
    {
        AnalyticalCallRecord Campaign(AnalyticalCallRecord record, string campaign)
        {
            record.CallCampaignId = campaign;
            return record;
        }
        // Calls 1 and 2 are u's in range with three Opportunity items between them; 4 and 5 fall a
        // day past To and a day before From; call 1's Task is never counted.
        db.Save(Campaign(Call("1", "linq", "T", "u", Middle, "Opportunity", "Opportunity", "Task"), "k"),
            Campaign(Call("2", "linq", "T2", "u", To, "Opportunity"), "k"),
            Campaign(Call("3", "linq", "T", "u2", From, "Opportunity"), "k2"),
            Campaign(Call("4", "linq", "T", "u2", To.AddDays(1), "Opportunity"), "k"),
            Campaign(Call("5", "linq", "T", "u", From.AddDays(-1), "Opportunity"), "k"),
            Campaign(Call("1", "linq-other", "T", "u", Middle, "Opportunity"), "k"));
        var query = NewQuery();

        // Calls 1 and 2 give 2 + 1, with call 2 at To counting.
        Assert.Equal(3, await query.CountUserOpportunitiesAsync("linq", "u", From, To));
        // Only call 1 is both u's and team T's.
        Assert.Equal(2, await query.CountUserOpportunitiesAsync("linq", "u", "T", From, To));
        // Team T: call 1 gives 2 and call 3 at From gives 1; call 4 is past To.
        Assert.Equal(3, await query.CountTeamOpportunitiesAsync("linq", "T", From, To));
        // Campaign k ignores dates: calls 1, 2, 4 and 5 give 2 + 1 + 1 + 1.
        Assert.Equal(5, await query.CountOpportunitiesAsync("linq", "k"));
        // Without u2's call 4 that is 4.
        Assert.Equal(4, await query.CountOpportunitiesAsync("linq", "k", "u"));
    }

    // Each tenant gets the same ids, so a join that misses the tenant counts another tenant's rows.
    void SeedFilters(string tenant)
    {
        AnalyticalCallRecord Record(AnalyticalCallRecord record, string contact, string medium, string direction, string status, string bookmark)
        {
            (record.ContactId, record.CallMedium, record.CallDirection, record.Status) = (contact, medium, direction, status);
            // Null leaves the call with an empty bookmark list.
            record.Bookmarks = bookmark == null ? [] : [new() { Id = record.Id, BookmarkTemplateId = bookmark }];
            return record;
        }
        // Team T's only member is user member, whose call 2 is filed under T2; call 4 is a day
        // past To, call 5 has no action items, and calls 3 and 5 have no medium, direction or
        // status.
        db.Save(new AnalyticalTeam { Id = "T", TenantCode = tenant, Members = [new() { Id = "m", UserId = "member" }] },
            new AnalyticalContact { Id = "alice", TenantCode = tenant, FirstName = "Alice", LastName = "Smith", AccountId = "A1" },
            new AnalyticalContact { Id = "bob", TenantCode = tenant, FirstName = "Bob", LastName = "Jones", AccountId = "A2" },
            Record(Call("1", tenant, "T", "u1", From, "Opportunity", "Task"), "alice", "Phone", "Outbound", "Completed", "bm1"),
            Record(Call("2", tenant, "T2", "member", To, "Opportunity"), "bob", "Web", "Inbound", "Missed", "bm2"),
            Record(Call("3", tenant, "T3", "u3", Middle, "Opportunity"), "alice", null, null, null, null),
            Call("4", tenant, "T", "u1", To.AddDays(1), "Opportunity"),
            Record(Call("5", tenant, "T3", "u3", Middle), "bob", null, null, null, null));
    }

    [Fact]
    public async Task Filtered_counts_without_filters_take_the_tenants_range_and_a_team_takes_its_members()
    {
        SeedFilters("all");
        SeedFilters("all-other");
        var query = NewQuery();

        // Calls 1, 2 and 3 are in range with one Opportunity each; call 1's Task is not counted.
        Assert.Equal(3, await query.CountTeamOpportunitiesAsync("all", null, From, To, null, null, null, null, null, null, null));
        // Team T takes call 1 by TeamId and call 2 through its member.
        Assert.Equal(2, await query.CountTeamOpportunitiesAsync("all", "T", From, To, null, null, null, null, null, null, null));
        // Calls made count call 5 too, though it has no action items.
        Assert.Equal(4, await query.CountTotalCallsMadeAsync("all", null, From, To, null, null, null, null, null, null, null, default));
        Assert.Equal(2, await query.CountTotalCallsMadeAsync("all", "T", From, To, null, null, null, null, null, null, null, default));
    }

    [Theory]
    [InlineData("u1", null, null, null, null, null, null, 1)]
    [InlineData(null, "Al%", null, null, null, null, null, 1)]
    [InlineData(null, null, "A2", null, null, null, null, 1)]
    [InlineData(null, null, null, "bm1", null, null, null, 1)]
    [InlineData(null, null, null, null, "Web", null, null, 1)]
    [InlineData(null, null, null, null, null, "Outbound", null, 1)]
    [InlineData(null, null, null, null, null, null, "Missed", 1)]
    [InlineData("", null, null, null, null, null, null, 2)]
    public async Task Filtered_counts_narrow_by_each_filter_given(
        string user, string keyword, string account, string bookmark, string medium, string direction, string status, int expected)
    {
        // A fresh tenant for each case, since every InlineData row seeds again into the shared
        // database.
        var tenant = Guid.NewGuid().ToString("N");
        SeedFilters(tenant);
        SeedFilters(tenant + "-other");
        // An empty array means no filter on that field.
        string[] List(string value) => value == null ? [] : [value];
        var query = NewQuery();

        // Calls 1 and 2 carry one Opportunity each, so each filter leaves the same number of calls
        // as of opportunities; Al% matches Alice, A2 is Bob's account, and an empty user keeps
        // both calls.
        Assert.Equal(expected, await query.CountTeamOpportunitiesAsync(tenant, "T", From, To, user,
            List(keyword), List(account), List(bookmark), List(medium), List(direction), List(status)));
        Assert.Equal(expected, await query.CountTotalCallsMadeAsync(tenant, "T", From, To, user,
            List(keyword), List(account), List(bookmark), List(medium), List(direction), List(status), default));
    }

    [Fact]
    public async Task Lead_counts_take_distinct_leads_and_contacts_in_an_inclusive_range()
    {
        AnalyticalCallRecord Reaching(AnalyticalCallRecord record, string contact)
        {
            record.ContactId = contact;
            return record;
        }
        // The other tenant's customer is a Lead, which only a join without the tenant would count.
        db.Save(new AnalyticalContact { Id = "lead", TenantCode = "leads", ContactType = ContactType.Lead },
            new AnalyticalContact { Id = "contact", TenantCode = "leads", ContactType = ContactType.Contact },
            new AnalyticalContact { Id = "customer", TenantCode = "leads", ContactType = ContactType.Customer },
            new AnalyticalContact { Id = "customer", TenantCode = "leads-other", ContactType = ContactType.Lead },
            Reaching(Call("1", "leads", "T", "u", From), "lead"),
            Reaching(Call("2", "leads", "T", "u", Middle), "lead"),
            Reaching(Call("3", "leads", "T", "v", To), "contact"),
            Reaching(Call("4", "leads", "T", "u", Middle), "customer"),
            Reaching(Call("5", "leads", "T", "u", From.AddDays(-1)), "contact"));
        var query = NewQuery();

        // Team T in range reached lead twice and contact once, giving 2; customer is a Customer
        // and call 5 is a day before From.
        Assert.Equal(2, await query.CountLeadsByTeamIdAsync("leads", "T", From, To));
        // User u reached lead twice and customer once, giving 1; v made the contact call.
        Assert.Equal(1, await query.CountLeadsByUserIdAsync("leads", "u", From, To));
    }
}
