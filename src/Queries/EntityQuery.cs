/*
 * Base of the query classes: holds the analytics context and offers the read they all share, one
 * tenant's entities sorted by a column and direction that the caller names.
 */
using Microsoft.EntityFrameworkCore;
using CYVITIX.Analytics.Domain.Queries;
using CYVITIX.Analytics.Persistence.Extensions;

namespace CYVITIX.Analytics.Persistence.Queries;

public abstract class EntityQuery<T> : IEntityQuery<T> where T : class
{
    protected EntityQuery(AnalyticsContext context) => Context = context;

    protected AnalyticsContext Context { get; }

    public Task<T[]> FindAllAsync(string tenantCode, string sortColumn, string sortDirection, CancellationToken cancellationToken = default)
        => Context.Set<T>()
            .AsNoTracking()
            .Where(e => EF.Property<string>(e, "TenantCode") == tenantCode)
            .OrderBy(sortColumn, sortDirection)
            .ToArrayAsync(cancellationToken);
}
