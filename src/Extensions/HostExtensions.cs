/*
 * Applies database migrations at startup by resolving AnalyticsContext and a logger from a new
 * service scope, then returns the same host so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CYVITIX.Analytics.Persistence.Extensions;

public static class HostExtensions
{
    public static IHost MigrateDbContext(this IHost webHost)
    {
        using var scope = webHost.Services.CreateScope();

        var services = scope.ServiceProvider;
        var logger = services.GetRequiredService<ILogger<AnalyticsContext>>();

        var context = services.GetRequiredService<AnalyticsContext>();

        // A failed migration is only logged, so the host still starts against the existing schema.
        try
        {
            context.MigrateDb();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while migrating the database");
        }

        return webHost;
    }
}
