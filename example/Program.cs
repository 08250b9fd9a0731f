/*
 * Example host: registers AnalyticsContext and the queries, creates the schema on start, and
 * prints how many calls a tenant made in the last 30 days. The connection string is the
 * configuration's "Analytics" one (environment variable ConnectionStrings__Analytics), else the
 * local cluster's database "analytics".
 * Usage: dotnet run --project example -- TENANT
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ServiceRegister;
using CYVITIX.Analytics.Domain.Queries.CallRecords;
using CYVITIX.Analytics.Persistence;
using CYVITIX.Analytics.Persistence.Extensions;

var builder = Host.CreateApplicationBuilder();
var connectionString = builder.Configuration.GetConnectionString("Analytics")
    ?? "Host=localhost;Username=postgres;Password=postgres;Database=analytics";
builder.Logging.AddFilter("Microsoft.EntityFrameworkCore", LogLevel.Warning);
builder.Services.AddDbContext<AnalyticsContext>(options => options.UseNpgsql(connectionString));
builder.Services.AddScopedServices(typeof(AnalyticsContext).Assembly);

using var host = builder.Build().MigrateDbContext();
using var scope = host.Services.CreateScope();

var tenantCode = args.FirstOrDefault() ?? "default";
var to = DateTime.UtcNow;
var calls = await scope.ServiceProvider.GetRequiredService<IAnalyticalCallRecordQuery>()
    .CountTotalCallsMadeAsync(tenantCode, null, to.AddDays(-30), to, null, null, null, null, null, null, null, CancellationToken.None);
Console.WriteLine($"Calls made by tenant {tenantCode} in the last 30 days: {calls}");
