/*
 * Persists remote-access settings, where reading returns the stored settings or creates them when
 * none exist.
 */
using Lorrenix.Application.RemoteAccess.DTOs;

namespace Lorrenix.Application.RemoteAccess;

public interface IRemoteAccessSettingsStore
{
    Task<RemoteAccessSettingsDto> GetOrCreateAsync(CancellationToken cancellationToken = default);
    Task SaveAsync(RemoteAccessSettingsDto settings, CancellationToken cancellationToken = default);
}
