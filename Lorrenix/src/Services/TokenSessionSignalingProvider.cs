using Lorrenix.Application.RemoteAccess;

namespace Lorrenix.Services;

/// <summary>
/// Hands the current session's tokens and the vendor server address to remote access (pairing
/// gives them to the paired device).
/// </summary>
public sealed class TokenSessionSignalingProvider : ISignalingTokenProvider
{
    private readonly TokenSession _session;
    private readonly LicenseServerSettings _settings;

    public TokenSessionSignalingProvider(TokenSession session, LicenseServerSettings settings)
    {
        _session = session;
        _settings = settings;
    }

    public string? GetAccessToken() => _session.AccessToken;

    public string? GetRefreshToken() => _session.RefreshToken;

    public string GetServerBaseUrl() => _settings.ServerUrl;
}
