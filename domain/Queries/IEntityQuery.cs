/*
 * The read that every entity query offers: one tenant's entities sorted by a column name and a
 * direction, "asc" or any other for descending.
 */
namespace CYVITIX.Analytics.Domain.Queries;

public interface IEntityQuery<T>
{
    Task<T[]> FindAllAsync(string tenantCode, string sortColumn, string sortDirection, CancellationToken cancellationToken = default);
}
