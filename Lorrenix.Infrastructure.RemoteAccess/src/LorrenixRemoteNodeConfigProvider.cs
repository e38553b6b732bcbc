/*
 * Holds one peer-node configuration in memory and returns it on request. Configure replaces the
 * port and token but keeps the node ID, then raises ConfigurationChanged with the new object.
 */
using EntglDb.Core.Network;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class LorrenixRemoteNodeConfigProvider : IPeerNodeConfigurationProvider
{
    public event PeerNodeConfigurationChangedEventHandler? ConfigurationChanged;

    public Task<PeerNodeConfiguration> GetConfiguration() => Task.FromResult(_config);

    internal void Configure(int port, string authToken)
    {
        _config = new PeerNodeConfiguration
        {
            NodeId   = _config.NodeId,
            TcpPort  = port,
            AuthToken = authToken
        };
        ConfigurationChanged?.Invoke(this, _config);
    }

    /// <summary>
    /// The node ID is a new GUID for each provider instance, and the token stays empty until
    /// Configure runs.
    /// </summary>
    private PeerNodeConfiguration _config = new()
    {
        NodeId   = Guid.NewGuid().ToString(),
        TcpPort  = 7433,
        AuthToken = string.Empty
    };
}
