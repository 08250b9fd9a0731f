/*
 * Finds every class in an assembly that implements a given open generic configuration interface
 * and applies each one to a ModelBuilder through reflection. It first locates the matching generic
 * ApplyConfiguration overload. It then closes that overload over each class's entity type argument
 * and invokes it with a new instance.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;

namespace CYVITIX.Analytics.Persistence.Extensions;

public static class ModelBuilderExtensions
{
    public static void ApplyConfigurations(
        this ModelBuilder modelBuilder,
        Assembly assembly,
        Type configurationType)
    {
        // Picks the one-parameter ApplyConfiguration overload whose parameter is a constructed
        // form of configurationType; if none matches, nothing is applied.
        var applyGenericMethod = typeof(ModelBuilder)
            .GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == nameof(ModelBuilder.ApplyConfiguration))
            .FirstOrDefault(m =>
                m.GetParameters().Length == 1 &&
                m.GetParameters()[0].ParameterType.IsGenericType &&
                m.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == configurationType);
        if (applyGenericMethod == null)
            return;

        // A null assembly yields null here, and the loop below treats that as an empty sequence.
        var types = assembly?.GetTypes().Where(t =>
            t.GetInterfaces().Any(i => i.IsConstructedGenericType && i.GetGenericTypeDefinition() == configurationType));

        foreach (var entityTypeConfigurationType in types ?? Enumerable.Empty<Type>())
        {
            // type with IEntityTypeConfiguration<TEntity> interface
            // get TEntity type argument from applied IEntityTypeConfiguration<TEntity> interface
            var typeToConfigure = Array.Find(
                entityTypeConfigurationType.GetInterfaces(),
                i => i.IsConstructedGenericType && i.GetGenericTypeDefinition() == configurationType);

            // Each class is built with its parameterless constructor, so a class without one makes
            // Activator.CreateInstance throw.
            if (typeToConfigure != null)
                applyGenericMethod
                    .MakeGenericMethod(typeToConfigure.GenericTypeArguments[0])
                    .Invoke(modelBuilder, new[] { Activator.CreateInstance(entityTypeConfigurationType) });
        }
    }
}
