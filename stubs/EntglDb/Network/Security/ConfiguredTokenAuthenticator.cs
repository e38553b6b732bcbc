// Stands in for the EntglDb network library: the default authenticator, used when the host
// registers none. A peer is accepted when its token equals the configured AuthToken.
using EntglDb.Core.Network;

namespace EntglDb.Network.Security;

internal sealed class ConfiguredTokenAuthenticator : IAuthenticator
{
    private readonly IPeerNodeConfigurationProvider _config;

    public ConfiguredTokenAuthenticator(IPeerNodeConfigurationProvider config) => _config = config;

    public async Task<bool> ValidateAsync(string nodeId, string token)
    {
        var configuration = await _config.GetConfiguration();
        return configuration.AuthToken.Length > 0
            && string.Equals(token, configuration.AuthToken, StringComparison.Ordinal);
    }
}
