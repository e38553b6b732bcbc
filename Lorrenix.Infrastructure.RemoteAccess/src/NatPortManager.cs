/*
 * Asks the local router for a TCP port mapping that forwards the same external port to the given
 * local port. It tries NAT-PMP first and UPnP second, and stops at the first protocol that
 * succeeds. The device that accepted the mapping is kept in a field so ReleaseAsync can later
 * delete the mapping on that device. Each discovery attempt is capped at fifteen seconds through a
 * linked cancellation source.
 */
using Microsoft.Extensions.Logging;
using Lorrenix.Application.RemoteAccess;
using SharpOpenNat;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Opens a port mapping on the local NAT/router using NAT-PMP with UPnP as fallback.
/// Failures are always non-throwing: a failed mapping means the host will be
/// reachable only via EntglDb discovery + inbound routing, which still works
/// for devices on the same LAN.
/// </summary>
public sealed class NatPortManager : INatPortManager
{
    private static readonly TimeSpan DiscoveryTimeout = TimeSpan.FromSeconds(15);

    private readonly ILogger<NatPortManager> _logger;
    /// <summary>
    /// Device from the last successful mapping. It stays null until a mapping succeeds and is
    /// cleared after a failed or timed-out discovery; while it is null, ReleaseAsync does nothing.
    /// </summary>
    private INatDevice? _device;

    public NatPortManager(ILogger<NatPortManager> logger) => _logger = logger;

    public async Task<NatMappingResult?> RequestMappingAsync(
        int localPort, TimeSpan leaseDuration, CancellationToken ct = default)
    {
        // The lease never drops below one hour. A 10-minute request becomes 3600 seconds, while a
        // 2-hour request stays at 7200.
        int leaseSeconds = (int)Math.Max(leaseDuration.TotalSeconds, 3600);

        // Order matters here: UPnP is tried only when the PMP attempt returned null.
        foreach (var protocol in new[] { PortMapper.Pmp, PortMapper.Upnp })
        {
            var result = await TryMappingAsync(protocol, localPort, leaseSeconds, ct);
            if (result is not null)
                return result;
        }

        return null;
    }

    public async Task ReleaseAsync(int localPort, CancellationToken ct = default)
    {
        if (_device is null) return;
        try
        {
            // Deletes the TCP mapping with identical internal and external port, matching how
            // TryMappingAsync created it.
            await _device.DeletePortMapAsync(new Mapping(Protocol.Tcp, localPort, localPort), ct)
                         .ConfigureAwait(false);
            _logger.LogInformation("NAT port mapping released (port {Port}).", localPort);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to release NAT port mapping for port {Port}.", localPort);
        }
    }

    private async Task<NatMappingResult?> TryMappingAsync(
        PortMapper protocol, int localPort, int leaseSeconds, CancellationToken ct)
    {
        try
        {
            var device = await DiscoverAsync(protocol, ct).ConfigureAwait(false);
            // The external port equals the local port, and the lease is the clamped value from
            // RequestMappingAsync.
            var mapping = new Mapping(Protocol.Tcp, localPort, localPort, leaseSeconds, "Lorrenix");
            await device.CreatePortMapAsync(mapping, ct).ConfigureAwait(false);

            _logger.LogInformation(
                "NAT port mapping via {Protocol} succeeded: local {Port} → external {Port}.",
                protocol, localPort, localPort);
            _device = device;
            // The reported expiry is computed locally from the requested lease, not read back from
            // the router.
            return new NatMappingResult(
                localPort,
                protocol.ToString(),
                DateTimeOffset.UtcNow.AddSeconds(leaseSeconds));
        }
        catch (NatDeviceNotFoundException)
        {
            _logger.LogDebug("NAT device not found via {Protocol} (timeout {Timeout}s).", protocol, DiscoveryTimeout.TotalSeconds);
            _device = null;
            return null;
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            _logger.LogDebug("NAT discovery via {Protocol} timed out after {Timeout}s.", protocol, DiscoveryTimeout.TotalSeconds);
            _device = null;
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "NAT mapping via {Protocol} failed for port {Port}: {Message}", protocol, localPort, ex.Message);
            return null;
        }
    }

    // Discovery is raced against our own timeout (bounded by ct too), so a
    // missing device fails after DiscoveryTimeout at the latest.
    private async Task<INatDevice> DiscoverAsync(PortMapper protocol, CancellationToken ct)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(DiscoveryTimeout);

        _logger.LogDebug("Discovering NAT device via {Protocol} (timeout {Timeout}s)…", protocol, DiscoveryTimeout.TotalSeconds);
        var discovery = OpenNat.Discoverer.DiscoverDeviceAsync(protocol, cts.Token);
        // WaitAsync ends the await when the token fires, even if the discovery task itself does
        // not observe the token.
        return await discovery.WaitAsync(cts.Token).ConfigureAwait(false);
    }
}
