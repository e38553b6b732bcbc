/*
 * Serves remote requests to rename a customer's company. After confirming that the endpoint's
 * session is operator-authenticated, it builds an UpdateCompanyNameCommand straight from the
 * protobuf fields and sends it via ISender. It returns an UpdateCompanyNameResponse whose Success
 * flag mirrors the command result. Rejected callers are logged with their endpoint, while command
 * failures are not logged here.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class UpdateCompanyNameMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<UpdateCompanyNameMessageHandler> _logger;

    public int MessageType => (int)ProtoMessageType.UpdateCompanyNameReq;

    public UpdateCompanyNameMessageHandler(ISender sender, LiteSessionStore sessions, ILogger<UpdateCompanyNameMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        // An endpoint with no stored session gives null here, which also fails the != true test
        // and is refused.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("UpdateCompanyNameReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new UpdateCompanyNameResponse { Success = false, ErrorMessage = "Not authenticated" },
                    (int)ProtoMessageType.UpdateCompanyNameResp);
        }

        var req = UpdateCompanyNameRequest.Parser.ParseFrom(context.Payload);
        // CustomerId and CompanyName are passed exactly as parsed, with no checks in this method.
        var result = await _sender.Send(new UpdateCompanyNameCommand(req.CustomerId, req.CompanyName), context.CancellationToken);

        // The client sees only the first error's description.
        if (result.IsError)
            return (new UpdateCompanyNameResponse { Success = false, ErrorMessage = result.FirstError.Description },
                    (int)ProtoMessageType.UpdateCompanyNameResp);

        return (new UpdateCompanyNameResponse { Success = true },
                (int)ProtoMessageType.UpdateCompanyNameResp);
    }
}
