/*
 * Handles operator authentication requests from a connection that already has a session. The
 * payload is parsed, the operator is looked up by id and checked for archived status and a stored
 * PIN, and then the PIN is verified. Only when every check passes is the operator id written onto
 * the session. Every outcome, success or failure, is answered with an OperatorAuthResponse under
 * response type 67.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Repositories;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class OperatorAuthMessageHandler : INetworkMessageHandler
{
    private const int OperatorAuthRes = 67;

    private readonly IOperatorRepository _repository;
    private readonly IPinHasher _pinHasher;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<OperatorAuthMessageHandler> _logger;

    public int MessageType => 66;

    public OperatorAuthMessageHandler(
        IOperatorRepository repository,
        IPinHasher pinHasher,
        LiteSessionStore sessions,
        ILogger<OperatorAuthMessageHandler> logger)
    {
        _repository = repository;
        _pinHasher  = pinHasher;
        _sessions   = sessions;
        _logger     = logger;
    }

    public async Task<(IMessage? Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        // The session is looked up by remote endpoint, so this request only succeeds after a
        // session exists for that endpoint; without one, the payload is never parsed.
        var session = _sessions.Get(context.RemoteEndPoint);
        if (session is null)
        {
            _logger.LogWarning("OperatorAuthReq from {Remote}: no authenticated session", context.RemoteEndPoint);
            return (Fail("Sessione non autenticata."), OperatorAuthRes);
        }

        // Protobuf parsing throws on a malformed payload, and nothing here catches it.
        var request = OperatorAuthRequest.Parser.ParseFrom(context.Payload);

        // Checking with Guid.TryParse first means OperatorId.Parse only ever receives text that is
        // a valid Guid; bad input returns before the repository is queried.
        if (!Guid.TryParse(request.OperatorId, out _))
            return (Fail("ID operatore non valido."), OperatorAuthRes);

        var operatorResult = await _repository.GetByIdAsync(
            OperatorId.Parse(request.OperatorId), context.CancellationToken);

        if (operatorResult.IsError)
        {
            _logger.LogWarning("OperatorAuthReq from {Remote}: operator {Id} not found",
                context.RemoteEndPoint, request.OperatorId);
            return (Fail("Operatore non trovato."), OperatorAuthRes);
        }

        var op = operatorResult.Value;

        if (op.IsArchived)
            return (Fail("Operatore archiviato."), OperatorAuthRes);

        // Hash and salt must both be present, or the operator is rejected before the hasher is
        // called.
        if (op.PinHash is null || op.PinSalt is null)
            return (Fail("PIN non impostato per questo operatore."), OperatorAuthRes);

        if (!_pinHasher.Verify(request.Pin, op.PinHash, op.PinSalt))
        {
            _logger.LogWarning("OperatorAuthReq from {Remote}: wrong PIN for operator {Id}",
                context.RemoteEndPoint, request.OperatorId);
            return (Fail(string.Empty), OperatorAuthRes);
        }

        // Only the operator id is stored on the session object returned by the store; because
        // failed attempts return earlier, they leave any previously stored id in place.
        session.OperatorId = request.OperatorId;

        _logger.LogInformation("OperatorAuthReq from {Remote}: operator '{Name}' ({Id}) authenticated",
            context.RemoteEndPoint, op.Name, op.Id.Value);
        return (new OperatorAuthResponse { Success = true }, OperatorAuthRes);
    }

    private static OperatorAuthResponse Fail(string message) =>
        new() { Success = false, ErrorMessage = message };
}
