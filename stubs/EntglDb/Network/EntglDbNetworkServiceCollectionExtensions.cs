// Stands in for the EntglDb network library: registration of the network layer.
using EntglDb.Core.Network;
using EntglDb.Network.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EntglDb.Network;

public static class EntglDbNetworkServiceCollectionExtensions
{
    /// <summary>
    /// Registers the TCP server (<see cref="ISyncServer"/>) with <typeparamref name="TConfigProvider"/>
    /// as its configuration. An <see cref="IAuthenticator"/> or <see cref="ILocalInterestsProvider"/>
    /// registered before this call is kept; otherwise defaults are added. The server dispatches to
    /// every registered <see cref="INetworkMessageHandler"/>.
    /// </summary>
    public static IServiceCollection AddEntglDbNetwork<TConfigProvider>(this IServiceCollection services)
        where TConfigProvider : class, IPeerNodeConfigurationProvider
    {
        services.TryAddSingleton<TConfigProvider>();
        services.TryAddSingleton<IPeerNodeConfigurationProvider>(sp => sp.GetRequiredService<TConfigProvider>());
        services.TryAddSingleton<IAuthenticator, ConfiguredTokenAuthenticator>();
        services.TryAddSingleton<ILocalInterestsProvider, EmptyLocalInterestsProvider>();
        services.TryAddSingleton<ISyncServer, TcpSyncServer>();
        return services;
    }
}
