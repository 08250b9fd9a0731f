/*
 * The bookmark listing and the trending bookmarks.
 */
using CYVITIX.Analytics.Domain.Models.Bookmarks;
using CYVITIX.Analytics.Persistence.Queries.Bookmarks;
using static CYVITIX.Analytics.Persistence.Tests.Database;

namespace CYVITIX.Analytics.Persistence.Tests;

public class BookmarkQueryTests : IClassFixture<Database>
{
    readonly Database db;

    public BookmarkQueryTests(Database db) => this.db = db;

    [Fact]
    public async Task FindAllAsync_lists_one_tenants_bookmarks_in_the_order_asked()
    {
        db.Save(
            new AnalyticalBookmark { Id = "b", TenantCode = "mine" },
            new AnalyticalBookmark { Id = "C", TenantCode = "mine" },
            new AnalyticalBookmark { Id = "a", TenantCode = "mine" },
            new AnalyticalBookmark { Id = "z", TenantCode = "other" });

        using var read = db.NewContext();
        // The column is named in lower case; the expected C, b, a compares letters before case,
        // whereas ordinal order would give b, a, C.
        var bookmarks = await new AnalyticalBookmarkQuery(read).FindAllAsync("mine", "id", "desc");

        Assert.Equal(["C", "b", "a"], bookmarks.Select(b => b.Id));
    }

    [Fact]
    public async Task GetTrendingBookmarksAsync_sums_the_fifteen_highest_over_whole_days()
    {
        // Day 1 is From itself, so day d falls d - 1 days after it.
        TrendingBookmark Row(string id, string tenant, string bookmark, int day, long count)
            => new() { Id = id, TenantCode = tenant, BookmarkId = bookmark, Date = From.AddDays(day - 1), Count = count };
        db.Save(
            Row("x3", "mine", "x", 3, 2), Row("x5", "mine", "x", 5, 3), Row("x6", "mine", "x", 6, 100),
            Row("y4", "mine", "y", 4, 1), Row("y2", "mine", "y", 2, 50),
            Row("o4", "other", "x", 4, 1000));
        // Fourteen more bookmarks, b2 to b15, on day 4 with counts 2 to 15.
        db.Save(Enumerable.Range(2, 14).Select(n => Row("n" + n, "mine", "b" + n, 4, n)).ToArray());

        using var read = db.NewContext();
        // The window runs from day 3 at 14:00 to day 5 at 09:00, yet rows on days 3 and 5 count,
        // so only the dates matter.
        var trending = await new TrendingBookmarkQuery(read)
            .GetTrendingBookmarksAsync("mine", From.AddDays(2).AddHours(14), From.AddDays(4).AddHours(9));

        // x sums 2 + 3 = 5, leaving out day 6; y has only 1 in range and ranks sixteenth, so it
        // drops out; the other tenant's 1000 is not counted.
        var expected = Enumerable.Range(2, 14).ToDictionary(n => "b" + n, n => (long)n);
        expected["x"] = 5;
        Assert.Equal(expected, trending);
    }
}
