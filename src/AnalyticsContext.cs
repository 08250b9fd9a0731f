/*
 * The analytics database. Tables and columns get snake_case names, so call_records and the other
 * tables that the raw SQL names are those of the sets below. Every IEntityTypeConfiguration in this
 * assembly is applied; entities without one are keyed by convention. MigrateDb creates the schema
 * of an empty database.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using CYVITIX.Analytics.Domain.Models.Bookmarks;
using CYVITIX.Analytics.Domain.Models.CallEvents;
using CYVITIX.Analytics.Domain.Models.CallRecords;
using CYVITIX.Analytics.Domain.Models.Contacts;
using CYVITIX.Analytics.Domain.Models.Teams;
using CYVITIX.Analytics.Persistence.Extensions;

namespace CYVITIX.Analytics.Persistence;

public class AnalyticsContext : DbContext
{
    public AnalyticsContext(DbContextOptions<AnalyticsContext> options) : base(options) { }

    public DbSet<AnalyticalCallRecord> CallRecords { get; set; }
    public DbSet<AnalyticalActionItem> ActionItems { get; set; }
    public DbSet<AnalyticalCallRecordBookmark> BookmarkTemplates { get; set; }
    public DbSet<AnalyticalContact> Contacts { get; set; }
    public DbSet<AnalyticalMember> TeamMembers { get; set; }
    public DbSet<AnalyticalCallEvent> CallEvents { get; set; }
    public DbSet<AnalyticalBookmark> Bookmarks { get; set; }
    public DbSet<TrendingBookmark> TrendingBookmarks { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.UseSnakeCaseNamingConvention();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
        => modelBuilder.ApplyConfigurations(Assembly.GetExecutingAssembly(), typeof(IEntityTypeConfiguration<>));

    public void MigrateDb() => Database.EnsureCreated();
}
