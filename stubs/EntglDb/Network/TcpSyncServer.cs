// Stands in for the EntglDb network library: the TCP server. Each connection starts with a
// handshake checked by the IAuthenticator; then every request frame goes to the handler
// registered for its message type and the handler's response is written back as one frame.
// Frames of one connection are handled in order; connections run side by side.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using EntglDb.Core.Network;
using EntglDb.Network.Protocol;
using EntglDb.Network.Security;
using Google.Protobuf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace EntglDb.Network;

internal sealed class TcpSyncServer : ISyncServer
{
    private readonly IServiceProvider _services;
    private readonly IPeerNodeConfigurationProvider _config;
    private readonly IAuthenticator _authenticator;
    private readonly ILogger<TcpSyncServer> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly ConcurrentDictionary<TcpClient, Task> _connections = new();

    private IReadOnlyDictionary<int, HandlerEntry>? _handlers;
    private TcpListener? _listener;
    private CancellationTokenSource? _stopping;
    private Task? _acceptLoop;
    private string _nodeId = string.Empty;

    public TcpSyncServer(
        IServiceProvider services,
        IPeerNodeConfigurationProvider config,
        IAuthenticator authenticator,
        ILogger<TcpSyncServer>? logger = null)
    {
        _services = services;
        _config = config;
        _authenticator = authenticator;
        _logger = logger ?? NullLogger<TcpSyncServer>.Instance;
    }

    public EndPoint? ListeningEndpoint { get; private set; }

    public async Task Start()
    {
        await _gate.WaitAsync();
        try
        {
            if (_listener is not null) return;

            // Handlers are resolved on first start, not with the server, so the server can be
            // created (e.g. to ask whether it runs) before their dependencies are available.
            _handlers ??= BuildHandlerTable(_services.GetServices<INetworkMessageHandler>());

            var configuration = await _config.GetConfiguration();
            _nodeId = configuration.NodeId;

            var listener = new TcpListener(IPAddress.Any, configuration.TcpPort);
            listener.Start();
            _listener = listener;
            _stopping = new CancellationTokenSource();
            ListeningEndpoint = listener.LocalEndpoint;
            _acceptLoop = AcceptLoopAsync(listener, _stopping.Token);
            _logger.LogInformation("Network server listening on {Endpoint}", ListeningEndpoint);
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task Stop()
    {
        await _gate.WaitAsync();
        try
        {
            if (_listener is null) return;

            _stopping!.Cancel();
            _listener.Stop();
            foreach (var client in _connections.Keys)
                client.Dispose();

            try { await _acceptLoop!; } catch (Exception) { /* the loop ends by an exception when stopped */ }
            await Task.WhenAll(_connections.Values);

            _stopping.Dispose();
            _listener = null;
            _stopping = null;
            _acceptLoop = null;
            ListeningEndpoint = null;
            _logger.LogInformation("Network server stopped");
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task AcceptLoopAsync(TcpListener listener, CancellationToken ct)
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
                _logger.LogWarning(ex, "Accepting a connection failed");
                continue;
            }

            var connection = Task.Run(() => ServeAsync(client, ct), CancellationToken.None);
            _connections[client] = connection;
            _ = connection.ContinueWith(_ => _connections.TryRemove(client, out Task? _), TaskScheduler.Default);
        }
    }

    private async Task ServeAsync(TcpClient client, CancellationToken ct)
    {
        EndPoint remote = client.Client.RemoteEndPoint ?? new IPEndPoint(IPAddress.None, 0);
        try
        {
            using (client)
            {
                var stream = client.GetStream();
                if (!await HandshakeAsync(stream, remote, ct)) return;

                while (!ct.IsCancellationRequested)
                {
                    var frame = await FrameCodec.ReadAsync(stream, ct);
                    if (frame is null) break;
                    var (type, payload) = await DispatchAsync(frame.Value, remote, ct);
                    await FrameCodec.WriteAsync(stream, type, payload, ct);
                }
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException
                                       or InvalidDataException or OperationCanceledException)
        {
            _logger.LogDebug(ex, "Connection from {Remote} closed", remote);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Connection from {Remote} failed", remote);
        }
    }

    private async Task<bool> HandshakeAsync(NetworkStream stream, EndPoint remote, CancellationToken ct)
    {
        var frame = await FrameCodec.ReadAsync(stream, ct);
        if (frame is null) return false;

        bool accepted = false;
        if (frame.Value.MessageType == Handshake.RequestType)
        {
            var (nodeId, token) = Handshake.DecodeRequest(frame.Value.Payload);
            accepted = await _authenticator.ValidateAsync(nodeId, token);
            _logger.LogInformation("Handshake from {Remote} (node {NodeId}): {Result}",
                remote, nodeId, accepted ? "accepted" : "refused");
        }
        else
        {
            _logger.LogWarning("Connection from {Remote} sent type {Type} before the handshake",
                remote, frame.Value.MessageType);
        }

        await FrameCodec.WriteAsync(stream, Handshake.ResponseType,
            Handshake.EncodeResponse(accepted, accepted ? _nodeId : string.Empty), ct);
        return accepted;
    }

    private async Task<(int Type, byte[] Payload)> DispatchAsync(Frame frame, EndPoint remote, CancellationToken ct)
    {
        if (!_handlers!.TryGetValue(frame.MessageType, out var entry))
        {
            _logger.LogWarning("No handler for message type {Type} from {Remote}", frame.MessageType, remote);
            return (Handshake.ErrorType, Handshake.EncodeError($"Unknown message type {frame.MessageType}."));
        }

        try
        {
            var context = new MessageHandlerContext(frame.Payload, remote, ct);
            var task = (Task<(IMessage?, int)>)entry.Method.Invoke(entry.Handler, [context])!;
            var (response, responseType) = await task;
            return (responseType, response?.ToByteArray() ?? []);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            var error = ex is TargetInvocationException { InnerException: { } inner } ? inner : ex;
            _logger.LogError(error, "Handler for message type {Type} failed", frame.MessageType);
            return (Handshake.ErrorType, Handshake.EncodeError(error.Message));
        }
    }

    private static Dictionary<int, HandlerEntry> BuildHandlerTable(IEnumerable<INetworkMessageHandler> handlers)
    {
        var table = new Dictionary<int, HandlerEntry>();
        foreach (var handler in handlers)
        {
            var method = handler.GetType().GetMethod("HandleAsync", [typeof(IMessageHandlerContext)])
                ?? throw new InvalidOperationException(
                    $"{handler.GetType().Name} has no HandleAsync(IMessageHandlerContext).");
            if (method.ReturnType != typeof(Task<(IMessage?, int)>))
                throw new InvalidOperationException(
                    $"{handler.GetType().Name}.HandleAsync must return Task<(IMessage, int)>.");
            if (!table.TryAdd(handler.MessageType, new HandlerEntry(handler, method)))
                throw new InvalidOperationException(
                    $"Two handlers for message type {handler.MessageType}: " +
                    $"{table[handler.MessageType].Handler.GetType().Name} and {handler.GetType().Name}.");
        }
        return table;
    }

    private sealed record HandlerEntry(INetworkMessageHandler Handler, MethodInfo Method);
}
