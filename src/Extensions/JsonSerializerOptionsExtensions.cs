/*
 * Value comparer for a jsonb column: two values are equal when their JSON text is, and the snapshot
 * is a copy made through JSON, so a change made in place to a loaded object or list is saved.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace CYVITIX.Analytics.Persistence.Extensions;

public static class JsonSerializerOptionsExtensions
{
    public static ValueComparer<T> JsonValueComparer<T>(this JsonSerializerOptions options)
        => new ValueComparer<T>(
            (i, j) => JsonSerializer.Serialize(i, options) == JsonSerializer.Serialize(j, options),
            i => JsonSerializer.Serialize(i, options).GetHashCode(),
            i => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(i, options), options));
}
