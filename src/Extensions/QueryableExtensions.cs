/*
 * Sorts a query by a property chosen at run time by name. It builds an OrderBy or
 * OrderByDescending call as an expression tree, so the query provider can translate it. Names
 * match properties case-insensitively, an empty or unknown name falls back to Id, and string
 * properties sort by their lower-cased value.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace CYVITIX.Analytics.Persistence.Extensions;

public static class QueryableExtensions
{
    private const string DefaultSortColumnName = "Id";

    public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string name,
        string direction)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));

        var isString = false;

        if (string.IsNullOrEmpty(name))
        {
            name = DefaultSortColumnName;
        }
        else
        {
            // Find the property we want to sort on so we can see what type it is (we do case-insensitive searches in case someone passes in the name from the client)
            // If the column passed in doesn't actually exist, we'll sort on the  primary key
            var propertyInfo = Array.Find(typeof(T).GetProperties(),
                p => string.Equals(p.Name, name, StringComparison.InvariantCultureIgnoreCase));
            if (propertyInfo == null)
                name = DefaultSortColumnName;
            else
                isString = propertyInfo.PropertyType == typeof(string);
        }

        var parameter = Expression.Parameter(typeof(T), "x");
        // When the fallback Id is used and T has no Id property, Expression.Property throws
        // ArgumentException.
        var property = Expression.Property(parameter, name);

        LambdaExpression lambdaExp;

        // Lower-casing keeps "apple" next to "Apple"; under ordinal order it would sort after
        // "Zebra".
        if (isString)
            lambdaExp = Expression.Lambda(Expression.Call(property, "ToLower", Type.EmptyTypes),
                parameter); // Lower case string searches
        else
            lambdaExp = Expression.Lambda(property, parameter);

        // Only "asc", in any letter case, sorts ascending; any other direction, including null,
        // sorts descending. The type arguments are T and the property type, for TSource and TKey.
        var methodCallExpression = Expression.Call(typeof(Queryable),
            string.Equals(direction, "asc", StringComparison.OrdinalIgnoreCase) ? "OrderBy" : "OrderByDescending",
            new[] { typeof(T), property.Type }, source.Expression, lambdaExp);

        return (IOrderedQueryable<T>)source.Provider.CreateQuery<T>(methodCallExpression);
    }
}
