using EntglDb.Network.Security;
using Lorrenix.Application.RemoteAccess;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Validates that remote access is enabled and the incoming token matches the configured app key.
/// </summary>
internal sealed class LorrenixAuthenticator : IAuthenticator
{
    private readonly IRemoteAccessSettingsStore _settingsStore;

    public LorrenixAuthenticator(IRemoteAccessSettingsStore settingsStore)
    {
        _settingsStore = settingsStore;
    }

    /// <summary>
    /// nodeId is not used. Settings are read on every call, so disabling access or changing the key
    /// applies to the next attempt.
    /// </summary>
    public async Task<bool> ValidateAsync(string nodeId, string token)
    {
        var settings = await _settingsStore.GetOrCreateAsync(default);
        // Exact, case-sensitive match against the key's string form.
        return settings.IsEnabled && string.Equals(token, settings.AppKey.ToString(), StringComparison.Ordinal);
    }
}
