/*
 * The startup migration, storage through the entity configurations, and sorting by a column name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using CYVITIX.Analytics.Domain.Models.CallEvents;
using CYVITIX.Analytics.Domain.Models.CallRecords;
using CYVITIX.Analytics.Domain.Models.Campaigns;
using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Analytics.Domain.Models.Insights;
using CYVITIX.Analytics.Domain.Models.Teams;
using CYVITIX.Analytics.Domain.Models.Users;
using CYVITIX.Analytics.Persistence.Extensions;
using CYVITIX.Service.Datastore.Postgres.Enums;
using cyvitix.analytics.domain.Enums;

namespace CYVITIX.Analytics.Persistence.Tests;

/// <summary>
/// Shares one database with the other methods of the class, so each seeds under tenant codes of its
/// own.
/// </summary>
public class PersistenceTests : IClassFixture<Database>
{
    readonly Database db;

    public PersistenceTests(Database db) => this.db = db;

    [Fact]
    public void MigrateDbContext_creates_every_table_that_the_sql_names()
    {
        using var context = db.NewContext();
        // SqlQuery of a scalar reads the column named Value, hence the alias.
        var tables = context.Database
            .SqlQuery<string>($"SELECT table_name::text AS \"Value\" FROM information_schema.tables WHERE table_schema = 'public'")
            .ToHashSet();

        // Each listed name must be among the tables of schema public; other tables may exist
        // besides.
        Assert.Superset(new HashSet<string> { "call_records", "action_items", "contacts", "bookmark_templates", "team_members", "call_events" }, tables);
    }

    [Fact]
    public void MigrateDbContext_logs_an_unreachable_database_and_returns_the_host()
    {
        // The connection string names port 1, the unreachable database of the test's name;
        // StartHost installs the fake logger read below.
        using var host = Database.StartHost("Host=localhost;Port=1;Username=postgres");

        // MigrateDbContext is expected to catch the failure and return the same host.
        Assert.Same(host, host.MigrateDbContext());
        // The error is expected in the fake log collector with exactly this message.
        Assert.Contains(host.Services.GetFakeLogCollector().GetSnapshot(),
            r => r.Level == LogLevel.Error && r.Message == "An error occurred while migrating the database");
    }

    [Fact]
    public void Saves_each_entity_under_one_id_in_two_tenants_with_enums_as_names()
    {
        // Every entity but the call event takes Id 1 in both tenants, which the second save can
        // store only if those keys are not the Id alone. The insight takes the tenant as UserId,
        // since one user and date allow only one insight.
        foreach (var tenant in new[] { "first", "second" })
            db.Save(
                new AnalyticalCallRecord
                {
                    Id = "1", TenantCode = tenant, ContactType = ContactType.Lead, CreatedDate = Database.From,
                    ActionItems = [new() { Id = "1", ActionType = "Opportunity" }],
                    AuditEvents = [new() { Id = "1", AuditEventType = AuditEventType.Updated }],
                    Bookmarks = [new() { Id = "1", BookmarkTemplateId = "template" }]
                },
                new AnalyticalCampaign { Id = "1", TenantCode = tenant, DiallingPreference = DiallingPreference.Preview, Priority = Priority.High },
                new AnalyticalContact { Id = "1", TenantCode = tenant, ContactType = ContactType.Customer },
                new Insight { Id = "1", TenantCode = tenant, InsightStatus = PhoneInsightStatus.Invalid },
                new AnalyticalTeam { Id = "1", TenantCode = tenant, DeviceType = CallMedium.Web, Members = [new() { Id = "1", Role = TeamRoleType.Manager }] },
                new AnalyticalStatus { Id = "1", TenantCode = tenant },
                new DailyUserInsight { Id = "1", TenantCode = tenant, UserId = tenant, Date = Database.From },
                new AnalyticalCallEvent { Id = tenant, TenantCode = tenant, CampaignId = "campaign" });

        using var read = db.NewContext();
        // Reading tenant second back with its children checks that the rows under the same ids
        // stay apart.
        var record = read.CallRecords.Include(r => r.ActionItems).Include(r => r.AuditEvents).Include(r => r.Bookmarks)
            .Single(r => r.TenantCode == "second");
        Assert.Equal((ContactType.Lead, "Opportunity", AuditEventType.Updated, "template"),
            (record.ContactType, record.ActionItems.Single().ActionType, record.AuditEvents.Single().AuditEventType, record.Bookmarks.Single().BookmarkTemplateId));
        var campaign = read.Set<AnalyticalCampaign>().Single(c => c.TenantCode == "second");
        Assert.Equal((DiallingPreference.Preview, Priority.High), (campaign.DiallingPreference, campaign.Priority));
        Assert.Equal(ContactType.Customer, read.Contacts.Single(c => c.TenantCode == "second").ContactType);
        Assert.Equal(PhoneInsightStatus.Invalid, read.Set<Insight>().Single(i => i.TenantCode == "second").InsightStatus);
        var team = read.Set<AnalyticalTeam>().Include(t => t.Members).Single(t => t.TenantCode == "second");
        Assert.Equal((CallMedium.Web, TeamRoleType.Manager), (team.DeviceType, team.Members.Single().Role));
        // One status per tenant, both under Id 1.
        Assert.Equal(2, read.Set<AnalyticalStatus>().Count());
        Assert.Equal("second", read.Set<DailyUserInsight>().Single(i => i.TenantCode == "second").UserId);
        // The call event is found by Id alone, as its Id is the tenant name.
        Assert.Equal("campaign", read.CallEvents.Single(e => e.Id == "second").CampaignId);

        const string second = "second";
        // The interpolated {second} becomes a query parameter, not SQL text. Tables without a
        // DbSet take the snake_case class name, such as analytical_campaign and insight.
        var stored = read.Database.SqlQuery<string>($"""
            SELECT concat_ws(' ',
                (SELECT contact_type FROM call_records WHERE tenant_code = {second}),
                (SELECT audit_event_type FROM analytical_audit_event WHERE tenant_code = {second}),
                (SELECT dialling_preference || ' ' || priority FROM analytical_campaign WHERE tenant_code = {second}),
                (SELECT contact_type FROM contacts WHERE tenant_code = {second}),
                (SELECT insight_status FROM insight WHERE tenant_code = {second}),
                (SELECT device_type FROM analytical_team WHERE tenant_code = {second}),
                (SELECT role FROM team_members WHERE tenant_code = {second})) AS "Value"
            """).Single();
        // Each enum reads back as its member name, joined by spaces in the order of the
        // subqueries.
        Assert.Equal("Lead Updated Preview High Customer Invalid Web Manager", stored);
    }

    [Fact]
    public void Json_columns_round_trip_and_take_their_defaults()
    {
        // Each full row fills its jsonb values with two entries or new objects; each empty row
        // leaves them unset.
        db.Save(
            new AnalyticalCallRecord { Id = "full", TenantCode = "json", CreatedDate = Database.From, CallEvents = [new(), new()] },
            new AnalyticalCallRecord { Id = "empty", TenantCode = "json", CreatedDate = Database.From },
            new AnalyticalCampaign { Id = "full", TenantCode = "json", Assignees = [new(), new()] },
            new AnalyticalCampaign { Id = "empty", TenantCode = "json" },
            new DailyUserInsight { Id = "full", TenantCode = "json", UserId = "json", Date = Database.From, InboundCallInsight = new(), OutboundCallInsight = new(), UserStatuses = [new(), new()] },
            new DailyUserInsight { Id = "empty", TenantCode = "json", UserId = "json", Date = Database.To });

        using var read = db.NewContext();
        var records = read.CallRecords.Where(r => r.TenantCode == "json").ToDictionary(r => r.Id);
        // Unset lists are expected back as empty, not null, so Count and Length give 0.
        Assert.Equal((2, 0), (records["full"].CallEvents.Count, records["empty"].CallEvents.Count));
        var campaigns = read.Set<AnalyticalCampaign>().Where(c => c.TenantCode == "json").ToDictionary(c => c.Id);
        Assert.Equal((2, 0), (campaigns["full"].Assignees.Length, campaigns["empty"].Assignees.Length));
        var insights = read.Set<DailyUserInsight>().Where(i => i.TenantCode == "json").ToDictionary(i => i.Id);
        Assert.Equal((2, 0), (insights["full"].UserStatuses.Count, insights["empty"].UserStatuses.Count));
        // The insight objects come back even for the row that saved none.
        Assert.All(insights.Values, i => Assert.NotNull(i.InboundCallInsight));
        Assert.All(insights.Values, i => Assert.NotNull(i.OutboundCallInsight));
    }

    [Fact]
    public void Json_columns_save_a_value_changed_in_place()
    {
        // Both rows start with their lists unset.
        db.Save(
            new AnalyticalCallRecord { Id = "1", TenantCode = "in-place", CreatedDate = Database.From },
            new DailyUserInsight { Id = "1", TenantCode = "in-place", UserId = "in-place", Date = Database.From });

        using (var change = db.NewContext())
        {
            // The loaded lists are added to in place, not replaced, so the save depends on the
            // columns' value comparer noticing the change against its snapshot.
            change.CallRecords.Single(r => r.TenantCode == "in-place").CallEvents.Add(new());
            change.Set<DailyUserInsight>().Single(i => i.TenantCode == "in-place").UserStatuses.Add(new());
            change.SaveChanges();
        }

        using var read = db.NewContext();
        // Exactly one entry each shows the additions were written.
        Assert.Single(read.CallRecords.Single(r => r.TenantCode == "in-place").CallEvents);
        Assert.Single(read.Set<DailyUserInsight>().Single(i => i.TenantCode == "in-place").UserStatuses);
    }

    [Fact]
    public void Refuses_a_second_daily_insight_and_an_action_item_on_another_tenants_call()
    {
        // Seeds tenant rules with an insight for user rules on From and a call with id call.
        db.Save(
            new DailyUserInsight { Id = "1", TenantCode = "rules", UserId = "rules", Date = Database.From },
            new AnalyticalCallRecord { Id = "call", TenantCode = "rules", CreatedDate = Database.From });

        // Same UserId and Date under another tenant and Id is expected to be refused.
        Assert.Throws<DbUpdateException>(() => db.Save(new DailyUserInsight { Id = "2", TenantCode = "elsewhere", UserId = "rules", Date = Database.From }));
        // A call named call exists, but under tenant rules, so an action item of tenant elsewhere
        // pointing at it is expected to be refused.
        Assert.Throws<DbUpdateException>(() => db.Save(new AnalyticalActionItem { Id = "1", TenantCode = "elsewhere", CallRecordId = "call" }));
    }

    /// <summary>
    /// Declares the non-generic IDisposable ahead of IEntityTypeConfiguration, the case the test
    /// below names.
    /// </summary>
    public class ConfigurationWithAnotherInterfaceFirst : IDisposable, IEntityTypeConfiguration<AnalyticalContact>
    {
        public void Dispose() { }
        /// <summary>
        /// Keys contacts by Id so the model built below can hold the entity type.
        /// </summary>
        public void Configure(EntityTypeBuilder<AnalyticalContact> builder) => builder.HasKey(c => c.Id);
    }

    [Fact]
    public void ApplyConfigurations_passes_over_an_interface_that_is_not_generic()
    {
        var modelBuilder = new ModelBuilder();
        // Scans the test assembly, which holds the class above.
        modelBuilder.ApplyConfigurations(typeof(ConfigurationWithAnotherInterfaceFirst).Assembly, typeof(IEntityTypeConfiguration<>));

        // The contact type is in the model once its configuration has been applied.
        Assert.NotNull(modelBuilder.Model.FindEntityType(typeof(AnalyticalContact)));
    }

    [Fact]
    public void OrderBy_sorts_by_a_column_named_in_any_case()
    {
        // Ids and first names differ in order, and apple is lower case while the others are
        // capitalised.
        db.Save(
            new AnalyticalContact { Id = "2", TenantCode = "sort", FirstName = "apple" },
            new AnalyticalContact { Id = "3", TenantCode = "sort", FirstName = "Zebra" },
            new AnalyticalContact { Id = "1", TenantCode = "sort", FirstName = "Mango" });

        using var read = db.NewContext();
        string[] Sorted(string name, string direction)
            => read.Contacts.Where(c => c.TenantCode == "sort").OrderBy(name, direction).Select(c => c.Id).ToArray();
        // The column name matches in any case, and ASC counts as ascending: apple, Mango, Zebra,
        // so letters compare before case.
        Assert.Equal(["2", "1", "3"], Sorted("FIRSTNAME", "ASC"));
        // Any direction but asc, such as ascending or null, sorts descending.
        Assert.Equal(["3", "1", "2"], Sorted("firstName", "ascending"));
        Assert.Equal(["3", "1", "2"], Sorted("FirstName", null));
        // A blank or unknown column falls back to Id order in the given direction.
        Assert.Equal(["1", "2", "3"], Sorted("", "asc"));
        Assert.Equal(["3", "2", "1"], Sorted("Unknown", "desc"));
    }
}
