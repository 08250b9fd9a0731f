/*
 * Stand-in for the ServiceRegister package, which NuGet does not serve. A class marked
 * [ScopedService] is registered by AddScopedServices as a scoped service under each interface it
 * implements; [ScopedService(true)] registers it under its own type as well.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace ServiceRegister;

[AttributeUsage(AttributeTargets.Class)]
public class ScopedServiceAttribute : Attribute
{
    public ScopedServiceAttribute(bool registerSelf) => RegisterSelf = registerSelf;

    public bool RegisterSelf { get; }
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddScopedServices(this IServiceCollection services, Assembly assembly)
    {
        foreach (var type in assembly.GetTypes())
        {
            var attribute = type.GetCustomAttribute<ScopedServiceAttribute>();
            if (attribute == null)
                continue;

            foreach (var serviceType in type.GetInterfaces())
                services.AddScoped(serviceType, type);

            if (attribute.RegisterSelf)
                services.AddScoped(type);
        }

        return services;
    }
}
