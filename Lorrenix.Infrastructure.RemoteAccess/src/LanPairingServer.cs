/*
 * Runs LAN device pairing. StartAsync opens a TCP listener on a free port and starts two loops:
 * one accepts connections, and one advertises the port by UDP. Each accepted connection is read by
 * ReadRequestAsync. That method parks the open client in _pending and queues the request in
 * _requests, where WaitForPairingRequestAsync picks it up. SendAcceptAsync or SendRejectAsync then
 * takes the client back out of _pending, writes the answer and closes it. _gate serialises
 * StartAsync and StopAsync. StopAsync ends the loops, completes the queue so waiters wake, and
 * closes every still-unanswered connection.
 */
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.RemoteAccess;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// LAN pairing: while running, a UDP beacon (<see cref="AnnounceWire"/>) tells devices that search
/// the station name and the TCP port taking pairing requests. A device connects and sends one
/// <see cref="PairRequestWire"/>; the connection stays open until the operator accepts or rejects,
/// and the answer (<see cref="PairResponseWire"/>) goes back on it. Frames are
/// [int32 big-endian length][UTF-8 JSON].
/// The beacon goes to the LAN broadcast address unless LORRENIX_LAN_PAIRING_BEACON ("host:port")
/// names another target.
/// </summary>
internal sealed class LanPairingServer : ILanPairingServer
{
    /// <summary>
    /// These values go in the "t" field of each JSON frame, and ReadRequestAsync accepts only
    /// PairRequestType.
    /// </summary>
    internal const int AnnounceType = 1;
    internal const int PairRequestType = 2;
    internal const int PairResponseType = 3;
    internal const int DefaultBeaconPort = 7434;
    internal const string BeaconSetting = "LORRENIX_LAN_PAIRING_BEACON";

    /// <summary>
    /// A frame's payload may be 1 to 65,536 bytes. Any other length prefix ends the connection.
    /// </summary>
    private const int MaxFrameLength = 64 * 1024;
    private static readonly TimeSpan BeaconInterval = TimeSpan.FromSeconds(1);
    /// <summary>
    /// A device that sends no complete request within 30 seconds of connecting is dropped.
    /// </summary>
    private static readonly TimeSpan RequestReadTimeout = TimeSpan.FromSeconds(30);

    private readonly ILogger<LanPairingServer> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// Each request maps to its still-open TCP connection until it is answered or the server stops.
    /// Concurrent because reader tasks add entries while answer calls and StopAsync remove them.
    /// </summary>
    private readonly ConcurrentDictionary<LanPairingRequest, TcpClient> _pending = new();
    /// <summary>
    /// Replaced on every start, because StopAsync completes the channel and a completed channel
    /// accepts no more writes.
    /// </summary>
    private Channel<LanPairingRequest> _requests = Channel.CreateUnbounded<LanPairingRequest>();
    private TcpListener? _listener;
    private CancellationTokenSource? _stopping;
    private Task? _loops;

    public LanPairingServer(ILogger<LanPairingServer> logger) => _logger = logger;

    public bool IsRunning => _listener is not null;

    public async Task StartAsync(string stationName, string appKey, int tcpPort, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            // A second start while running is a no-op. The new station name is not applied.
            if (_listener is not null) return;

            // Port 0 lets the operating system pick a free port. The beacon then advertises the
            // real number read from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            _listener = listener;
            _stopping = new CancellationTokenSource();
            _requests = Channel.CreateUnbounded<LanPairingRequest>();

            var pairingPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            var beacon = JsonSerializer.SerializeToUtf8Bytes(
                new AnnounceWire(AnnounceType, stationName, pairingPort), WireContext.Default.AnnounceWire);
            // Both loops are joined into one task so StopAsync can await their end.
            _loops = Task.WhenAll(
                AcceptLoopAsync(listener, _requests.Writer, _stopping.Token),
                BeaconLoopAsync(beacon, BeaconTarget(), _stopping.Token));
            _logger.LogInformation("LAN pairing started: '{Station}', requests on TCP port {Port}",
                stationName, pairingPort);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task StopAsync()
    {
        await _gate.WaitAsync();
        try
        {
            if (_listener is null) return;

            // Order matters. Cancelling first lets the loops see the token. Stopping the listener
            // unblocks the pending accept. Completing the writer wakes waiters, and disposing
            // parked clients closes connections nobody will answer.
            _stopping!.Cancel();
            _listener.Stop();
            _requests.Writer.TryComplete();
            foreach (var request in _pending.Keys)
                if (_pending.TryRemove(request, out var client))
                    client.Dispose();
            // Cancelled loops end with OperationCanceledException or a socket error, so their
            // exceptions are expected here and discarded.
            try { await _loops!; } catch (Exception) { /* the loops end by an exception when stopped */ }

            _stopping.Dispose();
            _stopping = null;
            _listener = null;
            _loops = null;
            _logger.LogInformation("LAN pairing stopped");
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// A cancelled wait, or one ended by <see cref="StopAsync"/>, returns null.
    /// </summary>
    public async Task<LanPairingRequest> WaitForPairingRequestAsync(CancellationToken ct = default)
    {
        try
        {
            // Requests queued before the stop are still handed out. ReadAsync throws
            // ChannelClosedException only once the completed channel is empty, and that case
            // returns null despite the non-nullable type.
            return await _requests.Reader.ReadAsync(ct);
        }
        catch (Exception ex) when (ex is OperationCanceledException or ChannelClosedException)
        {
            return null!;
        }
    }

    /// <summary>
    /// The accept frame carries the key, token and port, plus the optional signaling tokens and
    /// server URL, all serialised into one PairResponseWire.
    /// </summary>
    public Task SendAcceptAsync(LanPairingRequest request, string token, string appKey, int tcpPort,
        string? signalingAccessToken = null, string? signalingRefreshToken = null,
        string? serverBaseUrl = null)
        => AnswerAsync(request, new PairResponseWire(PairResponseType, true, appKey, token, tcpPort,
            signalingAccessToken, signalingRefreshToken, serverBaseUrl));

    public Task SendRejectAsync(LanPairingRequest request)
        => AnswerAsync(request, new PairResponseWire(PairResponseType, false, null, null, 0));

    private async Task AnswerAsync(LanPairingRequest request, PairResponseWire response)
    {
        // Removing the client first means each request can be answered once. A second answer, or
        // one after StopAsync cleared _pending, throws.
        if (!_pending.TryRemove(request, out var client))
            throw new InvalidOperationException($"No open pairing request from {request.SenderEndpoint}.");

        // Disposing after the write closes the connection, so each device gets exactly one answer
        // frame.
        using (client)
        {
            await WriteFrameAsync(client.GetStream(),
                JsonSerializer.SerializeToUtf8Bytes(response, WireContext.Default.PairResponseWire));
        }
        _logger.LogInformation("LAN pairing request from '{Device}' ({Remote}) {Answer}",
            request.DeviceName, request.SenderEndpoint, response.Ok ? "accepted" : "rejected");
    }

    private async Task AcceptLoopAsync(TcpListener listener, ChannelWriter<LanPairingRequest> requests,
        CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(ct);
            }
            catch (Exception) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (SocketException ex)
            {
                // Other socket errors affect only the one connection, so accepting continues.
                _logger.LogWarning(ex, "Accepting a pairing connection failed");
                continue;
            }
            // Started without awaiting, so a slow or silent device does not hold up the next
            // accept. ReadRequestAsync catches its own expected failures and disposes the client
            // itself.
            _ = ReadRequestAsync(client, requests, ct);
        }
    }

    private async Task ReadRequestAsync(TcpClient client, ChannelWriter<LanPairingRequest> requests,
        CancellationToken ct)
    {
        // The endpoint is read before any read can dispose the socket, so it stays available for
        // the log lines.
        var remote = (IPEndPoint)client.Client.RemoteEndPoint!;
        try
        {
            // The linked token fires on server stop or after RequestReadTimeout, whichever comes
            // first.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(RequestReadTimeout);
            var json = await ReadFrameAsync(client.GetStream(), timeout.Token);
            var wire = json is null ? null : JsonSerializer.Deserialize(json, WireContext.Default.PairRequestWire);
            // The check rejects a null wire, from a closed stream or a JSON null. It also rejects
            // a wrong type tag and an empty name or code.
            if (wire is not { T: PairRequestType, N.Length: > 0, C.Length: > 0 })
            {
                _logger.LogWarning("Malformed pairing request from {Remote} dropped", remote);
                client.Dispose();
                return;
            }

            var request = new LanPairingRequest(wire.N, wire.C, remote);
            // The client is registered before the request is queued. A consumer that answers at
            // once therefore always finds it in _pending.
            _pending[request] = client;
            // The unbounded channel refuses a write only after StopAsync completed it. In that
            // case the parked client is taken back out and closed.
            if (!requests.TryWrite(request) && _pending.TryRemove(request, out _))
                client.Dispose();
            else
                _logger.LogInformation("LAN pairing request from '{Device}' ({Remote})", wire.N, remote);
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException
                                       or InvalidDataException or JsonException or OperationCanceledException)
        {
            // These cover a dropped connection, a bad length prefix, bad JSON, and a timeout or
            // stop. Each just closes this one connection.
            _logger.LogDebug(ex, "Pairing connection from {Remote} closed", remote);
            client.Dispose();
        }
    }

    private async Task BeaconLoopAsync(byte[] beacon, IPEndPoint target, CancellationToken ct)
    {
        // EnableBroadcast is needed for sending to 255.255.255.255. The socket's family follows
        // the target, so an IPv6 target from the setting works too.
        using var udp = new UdpClient(target.AddressFamily) { EnableBroadcast = true };
        using var timer = new PeriodicTimer(BeaconInterval);
        // do/while sends one beacon at once, then one per tick. WaitForNextTickAsync throws on
        // cancellation, which ends the loop.
        do
        {
            try
            {
                await udp.SendAsync(beacon, target, ct);
            }
            catch (SocketException ex)
            {
                // A failed send is only logged, and the next tick tries again.
                _logger.LogDebug(ex, "LAN pairing beacon to {Target} failed", target);
            }
        }
        while (await timer.WaitForNextTickAsync(ct));
    }

    private static IPEndPoint BeaconTarget()
    {
        var setting = Environment.GetEnvironmentVariable(BeaconSetting);
        // A blank or unset variable gives broadcast on port 7434. Otherwise IPEndPoint.Parse needs
        // an IP literal with an optional port and throws FormatException for anything else,
        // including host names.
        return string.IsNullOrWhiteSpace(setting)
            ? new IPEndPoint(IPAddress.Broadcast, DefaultBeaconPort)
            : IPEndPoint.Parse(setting);
    }

    private static async Task WriteFrameAsync(Stream stream, byte[] payload)
    {
        // The 4-byte prefix is the payload length in big-endian order. A 300-byte payload is
        // prefixed 00 00 01 2C.
        var header = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(header, payload.Length);
        await stream.WriteAsync(header);
        await stream.WriteAsync(payload);
        // Flushing sends the frame before the caller disposes the connection.
        await stream.FlushAsync();
    }

    private static async Task<byte[]?> ReadFrameAsync(Stream stream, CancellationToken ct)
    {
        var header = new byte[4];
        // A stream that ends before four header bytes returns null, and the caller treats that as
        // a malformed request.
        if (await stream.ReadAtLeastAsync(header, 4, throwOnEndOfStream: false, ct) < 4) return null;
        int length = BinaryPrimitives.ReadInt32BigEndian(header);
        if (length is < 1 or > MaxFrameLength)
            throw new InvalidDataException($"Invalid pairing frame length {length}.");
        var payload = new byte[length];
        // If the peer closes mid-payload, ReadExactlyAsync throws EndOfStreamException, an
        // IOException that the caller catches.
        await stream.ReadExactlyAsync(payload, ct);
        return payload;
    }
}
