/*
 * Renames a customer for a remote client. It checks that the caller's endpoint has an
 * operator-authenticated session and parses the protobuf request. It then sends an
 * UpdatePersonNameCommand and reports either success or the command's first error.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles LiteProtocol.MSG_UPDATE_PERSON_NAME_REQ (130) from LiteClient.
/// </summary>
internal sealed class UpdatePersonNameMessageHandler : INetworkMessageHandler
{
    private readonly Synaptrix.ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<UpdatePersonNameMessageHandler> _logger;

    public int MessageType => LiteProtocol.MSG_UPDATE_PERSON_NAME_REQ;

    public UpdatePersonNameMessageHandler(
        Synaptrix.ISender sender,
        LiteSessionStore sessions,
        ILogger<UpdatePersonNameMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage response, int responseType)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        // Both a missing session and an unauthenticated one produce the "Not authenticated" reply.
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("UpdatePersonNameReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new UpdatePersonNameResponse { Success = false, ErrorMessage = "Not authenticated" },
                    LiteProtocol.MSG_UPDATE_PERSON_NAME_RESP);
        }

        var request = UpdatePersonNameRequest.Parser.ParseFrom(context.Payload);

        // The customer id and both names are forwarded as raw strings, with no trimming or
        // validation in this handler.
        var result = await _sender.Send(
            new UpdatePersonNameCommand(request.CustomerId, request.FirstName, request.LastName),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description reaches the client.
            return (new UpdatePersonNameResponse { Success = false, ErrorMessage = result.FirstError.Description },
                    LiteProtocol.MSG_UPDATE_PERSON_NAME_RESP);
        }

        // A successful reply carries no data, and nothing is logged on this path.
        return (new UpdatePersonNameResponse { Success = true },
                LiteProtocol.MSG_UPDATE_PERSON_NAME_RESP);
    }
}
