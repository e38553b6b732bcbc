using EntglDb.Network;
using Lorrenix.Application.RemoteAccess;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Controls the EntglDb remote-access <see cref="ISyncServer"/> lifecycle.
/// </summary>
internal sealed class RemoteApiHost : IRemoteApiHost
{
    private readonly ISyncServer                _server;
    private readonly LorrenixRemoteNodeConfigProvider _config;
    private readonly IRemoteAccessSettingsStore _settingsStore;
    private bool                                _configHandlerAttached;

    public bool IsRunning => _server.ListeningEndpoint is not null;

    public RemoteApiHost(
        ISyncServer server,
        LorrenixRemoteNodeConfigProvider config,
        IRemoteAccessSettingsStore settingsStore)
    {
        _server        = server;
        _config        = config;
        _settingsStore = settingsStore;
    }

    /// <inheritdoc/>
    public async Task StartAsync(int localPort, CancellationToken ct = default)
    {
        // Guards against a second start, which would also add a second ConfigurationChanged
        // handler below.
        if (IsRunning) return;

        Application.RemoteAccess.DTOs.RemoteAccessSettingsDto settings =
            await _settingsStore.GetOrCreateAsync(ct);

        _config.Configure(localPort, settings.AppKey.ToString());

        // Restart the server to bind to the configured port (needed when port
        // changes between restarts).
        await _server.Stop();
        // Stopping first makes the server pick up the port just configured even if it was bound to
        // an earlier one.
        await _server.Start();

        // When _config changes (e.g. port change), restart the server.
        if (_configHandlerAttached) return;
        _configHandlerAttached = true;
        _config.ConfigurationChanged += async (_, _) =>
        {
            if (IsRunning)
            {
                await _server.Stop();
                await _server.Start();
            }
        };
    }

    /// <inheritdoc/>
    public Task StopAsync(CancellationToken ct = default) => _server.Stop();
}
