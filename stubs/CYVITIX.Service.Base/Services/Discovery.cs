// Stand-in for the maker's base library (CYVITIX.Service.Base), not the real one.
using System.Collections.Concurrent;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using ProtoBuf.Grpc.Client;

namespace CYVITIX.Service.Base.Services.Discovery;

public interface IDiscoverableService<T> where T : class
{
    /// <summary>A client for the service, or null when it is not found.</summary>
    Task<T> GetServiceAsync(CancellationToken cancellationToken = default);
}

/// <summary>
/// Finds a service's gRPC address in configuration under "Discovery:{service name}" and returns a
/// code-first client for it; one channel per address is kept and reused.
/// </summary>
public abstract class DiscoverableService<T> : IDiscoverableService<T> where T : class
{
    private static readonly ConcurrentDictionary<string, GrpcChannel> Channels = new();

    protected DiscoverableService(IServiceProvider services, IConfiguration configuration)
    {
        Services = services;
        Configuration = configuration;
    }

    protected IServiceProvider Services { get; }
    protected IConfiguration Configuration { get; }

    public virtual string ServiceName => typeof(T).Name;

    public virtual Task<T> GetServiceAsync(CancellationToken cancellationToken = default)
        => GetServiceAsync(ServiceName, cancellationToken);

    public virtual Task<T> GetServiceAsync(string serviceName, CancellationToken cancellationToken = default)
    {
        var address = Configuration[$"Discovery:{serviceName}"];
        if (string.IsNullOrWhiteSpace(address))
            return Task.FromResult<T>(null!);

        var channel = Channels.GetOrAdd(address, a => GrpcChannel.ForAddress(a));
        return Task.FromResult(channel.CreateGrpcService<T>());
    }
}
