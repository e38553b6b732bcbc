// Stands in for the EntglDb network library: where the server reads its node configuration from.
namespace EntglDb.Core.Network;

public delegate void PeerNodeConfigurationChangedEventHandler(object? sender, PeerNodeConfiguration config);

public interface IPeerNodeConfigurationProvider
{
    event PeerNodeConfigurationChangedEventHandler? ConfigurationChanged;

    Task<PeerNodeConfiguration> GetConfiguration();
}
