/*
 * Runs the remote-access lifecycle. It starts the API host, maps a NAT port, announces the
 * endpoint to a signaling service, and repeats this on a timer. Start launches the startup in the
 * background. The timer's heartbeat then either renews the mapping or only re-announces it,
 * depending on how close the lease is to expiry. _cts marks the started state, and StopAsync
 * reverses the sequence so Start can run again.
 */
using Microsoft.Extensions.Logging;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Application.RemoteAccess.DTOs;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Orchestrates the full remote access lifecycle:
/// load settings → if enabled → start API host → NAT mapping → heartbeat timer.
/// </summary>
public sealed class RemoteAccessHostedService :
    IRemoteAccessLifecycleHost, IDisposable
{
    /// <summary>
    /// Each mapping is requested for 60 minutes.
    /// </summary>
    private static readonly TimeSpan NatLeaseDuration = TimeSpan.FromMinutes(60);
    /// <summary>
    /// A heartbeat renews the mapping when 5 minutes or less of the lease remain. If LeaseExpiry is
    /// 4 minutes away, a full cycle runs. If it is 20 minutes away, the heartbeat only
    /// re-announces.
    /// </summary>
    private static readonly TimeSpan RenewalMargin    = TimeSpan.FromMinutes(5);

    private readonly IRemoteAccessSettingsStore _settingsStore;
    private readonly INatPortManager _natPortManager;
    /// <summary>
    /// Set by RunCycleAsync on success and cleared on failure or in StopAsync. A null value forces
    /// the next heartbeat to run a full cycle.
    /// </summary>
    private          NatMappingResult? _currentMapping;
    private readonly ISignalingServiceClient _signalingClient;
    private readonly IRemoteApiHost _apiHost;
    private readonly ILogger<RemoteAccessHostedService> _logger;

    /// <summary>
    /// Created only after a successful enabled startup, and disposed by StopAsync.
    /// </summary>
    private          System.Threading.Timer?                 _heartbeatTimer;
    /// <summary>
    /// A non-null value means the lifecycle has been started. StopAsync sets it back to null.
    /// </summary>
    private          System.Threading.CancellationTokenSource? _cts;

    public RemoteAccessHostedService(
        IRemoteAccessSettingsStore settingsStore,
        INatPortManager            natPortManager,
        ISignalingServiceClient    signalingClient,
        IRemoteApiHost             apiHost,
        ILogger<RemoteAccessHostedService> logger)
    {
        _settingsStore   = settingsStore;
        _natPortManager  = natPortManager;
        _signalingClient = signalingClient;
        _apiHost         = apiHost;
        _logger          = logger;
    }

    /// <summary>
    /// Fire-and-forget: starts the lifecycle in a background task.
    /// </summary>
    public void Start()
    {
        // Start does nothing while _cts exists, even if startup stopped early because remote
        // access was disabled. StopAsync must run before a new Start.
        if (_cts is not null) return; // Already starting/running.

        _cts = new System.Threading.CancellationTokenSource();
        // The background task is discarded. StartInternalAsync catches and logs its own
        // exceptions.
        _ = Task.Run(() => StartInternalAsync(_cts.Token));
    }

    private async Task StartInternalAsync( 
        System.Threading.CancellationToken ct)
    {
        try
        {
            RemoteAccessSettingsDto settings = await _settingsStore.GetOrCreateAsync(ct);
            // A disabled setting leaves no host and no timer, but _cts stays set.
            if (!settings.IsEnabled)
            {
                _logger.LogDebug("Remote access is disabled; lifecycle host standing by.");
                return;
            }

            await _apiHost.StartAsync(settings.LocalPort, ct);
            await RunCycleAsync(settings, ct);

            // The first tick comes one interval after startup, because the initial cycle has
            // already run. The interval is read only here, so later changes need a restart.
            TimeSpan interval = TimeSpan.FromMinutes(settings.HeartbeatIntervalMinutes);
            _heartbeatTimer   = new System.Threading.Timer(
                OnHeartbeat, null, interval, interval);
        }
        catch (OperationCanceledException) { /* Normal shutdown. */ }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled error during remote access startup.");
        }
    }

    /// <inheritdoc/>
    public async Task StopAsync()
    {
        // Cancelling first stops any startup or heartbeat that is still running. Heartbeats also
        // check this flag before doing any work.
        _cts?.Cancel();

        if (_heartbeatTimer is not null)
        {
            await _heartbeatTimer.DisposeAsync();
            _heartbeatTimer = null;
        }

        await _apiHost.StopAsync();

        // A release is attempted only for a recorded mapping. The settings are reloaded with
        // CancellationToken.None because _cts has just been cancelled.
        if (_currentMapping is not null)
        {
            try
            {
                RemoteAccessSettingsDto settings =
                    await _settingsStore.GetOrCreateAsync(CancellationToken.None);
                await _natPortManager.ReleaseAsync(settings.LocalPort, CancellationToken.None);
                _logger.LogInformation(
                    "NAT port mapping released (port {LocalPort}).", settings.LocalPort);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to release NAT port mapping on shutdown.");
            }
            // The mapping is cleared even when the release failed.
            _currentMapping = null;
        }

        // Disposing and nulling _cts lets a later Start begin a new lifecycle.
        _cts?.Dispose();
        _cts = null;
    }

    private void OnHeartbeat(object? state)
    {
        // Fire-and-forget: errors are logged inside RunHeartbeatAsync.
        _ = RunHeartbeatAsync();
    }

    private async Task RunHeartbeatAsync()
    {
        // Returns when the service has been stopped or was never started.
        if (_cts is null || _cts.IsCancellationRequested) return;

        try
        {
            RemoteAccessSettingsDto settings =
                await _settingsStore.GetOrCreateAsync(_cts.Token);
            // If remote access is disabled at runtime, the heartbeat does nothing but the timer
            // keeps firing.
            if (!settings.IsEnabled) return;

            // If no mapping exists, or the lease is within the renewal margin, renew.
            if (_currentMapping is null ||
                _currentMapping.LeaseExpiry - DateTimeOffset.UtcNow <= RenewalMargin)
            {
                // Returns after the cycle, because a successful cycle already announces.
                await RunCycleAsync(settings, _cts.Token);
                return;
            }

            // Lease is healthy: re-announce only (cheap, keeps info fresh for the service).
            if (settings.LastKnownPublicIp is not null &&
                settings.LastKnownExternalPort is not null)
            {
                await AnnounceAsync(settings, _cts.Token);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled error during remote access heartbeat.");
        }
    }

    /// <summary>
    /// Attempts a NAT mapping and, if it succeeds, announces to the signaling service.
    /// Logs and recovers gracefully on any failure.
    /// </summary>
    private async Task RunCycleAsync(
        RemoteAccessSettingsDto settings,
        System.Threading.CancellationToken   ct)
    {
        // 1. NAT port mapping.
        NatMappingResult? mapping = null;
        // A mapping exception is logged and handled the same way as a null result.
        try
        {
            mapping = await _natPortManager.RequestMappingAsync(
                settings.LocalPort, NatLeaseDuration, ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "NAT port mapping failed for local port {LocalPort}.", settings.LocalPort);
        }

        if (mapping is not null)
        {
            _currentMapping = mapping;
            _logger.LogInformation(
                "NAT port mapping succeeded via {Protocol}: local {LocalPort} → external {ExternalPort}.",
                mapping.Protocol, settings.LocalPort, mapping.ExternalPort);

            // This method updates the mapping fields but never sets LastKnownPublicIp, so
            // announcing depends on whatever public IP the store already holds.
            settings.LastNatMappingSucceeded = true;
            settings.LastNatProtocol         = mapping.Protocol;
            settings.LastKnownExternalPort   = mapping.ExternalPort;
            await _settingsStore.SaveAsync(settings, ct);

            // 2. Announce to signaling service.
            await AnnounceAsync(settings, ct);
        }
        else
        {
            // Clearing the mapping makes the next heartbeat retry a full cycle.
            _currentMapping = null;
            settings.LastNatMappingSucceeded = false;
            await _settingsStore.SaveAsync(settings, ct);
            _logger.LogWarning(
                "All NAT protocols failed for local port {LocalPort}. " +
                "Remote access over the Internet requires manual port forwarding.",
                settings.LocalPort);
        }
    }

    private async Task AnnounceAsync(
        RemoteAccessSettingsDto settings,
        System.Threading.CancellationToken   ct)
    {
        // Without both a public IP and an external port, the announcement is skipped silently.
        if (settings.LastKnownPublicIp is null || settings.LastKnownExternalPort is null)
            return;

        try
        {
            await _signalingClient.AnnounceAsync(
                settings.AppKey,
                settings.LastKnownPublicIp,
                settings.LastKnownExternalPort.Value,
                ct);

            _logger.LogDebug(
                "Announced endpoint to signaling service: {PublicIp}:{ExternalPort}.",
                settings.LastKnownPublicIp, settings.LastKnownExternalPort);
        }
        catch (Exception ex)
        {
            // Announce failures are only logged, so a failed announcement never aborts a cycle or
            // a heartbeat.
            _logger.LogWarning(ex, "Failed to announce endpoint to the signaling service.");
        }
    }

    /// <summary>
    /// Dispose only frees the timer and token source. It neither stops the API host nor releases
    /// the NAT mapping; only StopAsync does that.
    /// </summary>
    public void Dispose()
    {
        _heartbeatTimer?.Dispose();
        _cts?.Dispose();
    }
}
