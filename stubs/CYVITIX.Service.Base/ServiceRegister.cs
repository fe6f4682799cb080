// Stand-in for the maker's ServiceRegister library, not the real one.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace ServiceRegister;

/// <summary>Marks an assembly as a module whose services a host registers in one call.</summary>
public interface IModule
{
}

/// <summary>A class registered as one shared instance under each of its interfaces.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class SingletonServiceAttribute : Attribute
{
}

public static class ServiceCollectionExtensions
{
    /// <summary>Registers every [SingletonService] class of the module's assembly.</summary>
    public static IServiceCollection AddModule<TModule>(this IServiceCollection services) where TModule : IModule
    {
        var types = typeof(TModule).Assembly.GetTypes()
            .Where(t => t is { IsClass: true, IsAbstract: false } && t.GetCustomAttribute<SingletonServiceAttribute>() != null);
        foreach (var type in types)
        {
            services.AddSingleton(type);
            foreach (var contract in type.GetInterfaces())
                services.AddSingleton(contract, sp => sp.GetRequiredService(type));
        }

        return services;
    }
}
