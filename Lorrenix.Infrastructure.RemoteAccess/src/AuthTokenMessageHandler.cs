/*
 * Authenticates a remote client by its token and records a session for the caller's endpoint.
 * HandleAsync rejects an empty token. It then checks the token against the stored hash and salt of
 * each non-revoked client, in the order the repository returns them. On the first match it records
 * the connection time, saves the client, registers the session and replies with success; if no
 * client matches, it replies with a failure message.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.RemoteAccess;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class AuthTokenMessageHandler : INetworkMessageHandler
{
    private readonly IRemoteClientRepository _repository;
    private readonly ITokenHasher _tokenHasher;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<AuthTokenMessageHandler> _logger;

    public int MessageType => MessageTypes.AuthRequest;

    public AuthTokenMessageHandler(
        IRemoteClientRepository repository,
        ITokenHasher tokenHasher,
        LiteSessionStore sessions,
        ILogger<AuthTokenMessageHandler> logger)
    {
        _repository = repository;
        _tokenHasher = tokenHasher;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        var request = AuthRequest.Parser.ParseFrom(context.Payload);

        if (string.IsNullOrEmpty(request.Token))
        {
            _logger.LogWarning("AuthRequest from {Remote}: empty token rejected", context.RemoteEndPoint);
            return (new AuthResponse { Success = false, ErrorMessage = "Token is required." }, MessageTypes.AuthResponse);
        }

        var clients = await _repository.GetAllAsync(context.CancellationToken);

        foreach (var client in clients)
        {
            if (client.IsRevoked)
                continue;

            if (!_tokenHasher.Verify(request.Token, client.TokenHash, client.TokenSalt))
                continue;

            client.RecordConnection(DateTimeOffset.UtcNow);
            // The client is saved before the session is registered, so if UpdateAsync throws, no
            // session is left behind for this endpoint.
            await _repository.UpdateAsync(client, context.CancellationToken);

            _logger.LogInformation("AuthRequest from {Remote}: client '{DeviceName}' ({ClientId}) authenticated",
                context.RemoteEndPoint, client.DeviceName, client.Id.Value);

            // The session is keyed by RemoteEndPoint, the same key the other handlers pass to
            // LiteSessionStore.Get before serving a request.
            _sessions.Register(context.RemoteEndPoint, request.Token);

            return (new AuthResponse { Success = true }, MessageTypes.AuthResponse);
        }

        _logger.LogWarning("AuthRequest from {Remote}: no matching non-revoked client found", context.RemoteEndPoint);
        return (new AuthResponse { Success = false, ErrorMessage = "Invalid or revoked token." }, MessageTypes.AuthResponse);
    }
}
