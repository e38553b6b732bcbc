/*
 * LAN pairing listener started with a station name, key and port. It hands over incoming pairing
 * requests, and each one is answered with an accept carrying a token and optional signaling
 * credentials, or with a reject.
 */
namespace Lorrenix.Application.RemoteAccess;

public interface ILanPairingServer
{
    bool IsRunning { get; }
    Task StartAsync(string stationName, string appKey, int tcpPort, CancellationToken ct = default);
    Task StopAsync();
    Task<LanPairingRequest> WaitForPairingRequestAsync(CancellationToken ct = default);
    Task SendAcceptAsync(LanPairingRequest request, string token, string appKey, int tcpPort,
        string? signalingAccessToken = null, string? signalingRefreshToken = null,
        string? serverBaseUrl = null);
    Task SendRejectAsync(LanPairingRequest request);
}
