/*
 * A database of its own for each test class: a host joined as the example joins it creates the
 * schema through MigrateDbContext, and the database is dropped at the end. The server comes from
 * ConnectionStrings__Analytics, else the local cluster.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Npgsql;
using CYVITIX.Analytics.Persistence.Extensions;

namespace CYVITIX.Analytics.Persistence.Tests;

public sealed class Database : IDisposable
{
    static readonly string Server = Environment.GetEnvironmentVariable("ConnectionStrings__Analytics")
        ?? "Host=localhost;Username=postgres;Password=postgres";

    public static readonly DateTime From = new(2026, 5, 1, 0, 0, 0, DateTimeKind.Utc), To = From.AddMonths(1);

    public string ConnectionString { get; } =
        new NpgsqlConnectionStringBuilder(Server) { Database = "test_" + Guid.NewGuid().ToString("N") }.ConnectionString;

    public Database() => StartHost(ConnectionString).MigrateDbContext().Dispose();

    public static IHost StartHost(string connectionString)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders().AddFakeLogging();
        builder.Services.AddDbContext<AnalyticsContext>(options => options.UseNpgsql(connectionString));
        return builder.Build();
    }

    public AnalyticsContext NewContext()
        => new(new DbContextOptionsBuilder<AnalyticsContext>().UseNpgsql(ConnectionString).Options);

    public void Save(params object[] entities)
    {
        using var context = NewContext();
        context.AddRange(entities);
        context.SaveChanges();
    }

    public void Dispose()
    {
        using var context = NewContext();
        context.Database.EnsureDeleted();
    }
}
