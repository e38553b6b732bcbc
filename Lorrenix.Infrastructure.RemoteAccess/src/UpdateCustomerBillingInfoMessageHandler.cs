/*
 * Handles remote updates of a customer's billing details. It rejects endpoints without an
 * operator-authenticated session and turns the protobuf request into an
 * UpdateCustomerBillingInfoCommand. The command is dispatched through ISender, and success or the
 * first error comes back in an UpdateCustomerBillingInfoResponse. Unauthenticated attempts are
 * logged with the remote endpoint.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class UpdateCustomerBillingInfoMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<UpdateCustomerBillingInfoMessageHandler> _logger;

    public int MessageType => (int)ProtoMessageType.UpdateCustomerBillingInfoReq;

    public UpdateCustomerBillingInfoMessageHandler(ISender sender, LiteSessionStore sessions, ILogger<UpdateCustomerBillingInfoMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        // An endpoint with no session yields null from the null-conditional access, and null !=
        // true, so it is treated as unauthenticated.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("UpdateCustomerBillingInfoReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new UpdateCustomerBillingInfoResponse { Success = false, ErrorMessage = "Not authenticated" },
                    (int)ProtoMessageType.UpdateCustomerBillingInfoResp);
        }

        var req = UpdateCustomerBillingInfoRequest.Parser.ParseFrom(context.Payload);
        // Protobuf string fields cannot be null and default to empty, so an empty fiscal code, VAT
        // number, SDI code or PEC address is converted to null. For example, a request with only
        // VatNumber set sends nulls for the other three. CustomerId is passed unchanged.
        var cmd = new UpdateCustomerBillingInfoCommand(
            req.CustomerId,
            string.IsNullOrEmpty(req.FiscalCode) ? null : req.FiscalCode,
            string.IsNullOrEmpty(req.VatNumber) ? null : req.VatNumber,
            string.IsNullOrEmpty(req.SdiCode) ? null : req.SdiCode,
            string.IsNullOrEmpty(req.PecAddress) ? null : req.PecAddress);

        var result = await _sender.Send(cmd, context.CancellationToken);

        // Only FirstError's description is returned to the caller.
        if (result.IsError)
            return (new UpdateCustomerBillingInfoResponse { Success = false, ErrorMessage = result.FirstError.Description },
                    (int)ProtoMessageType.UpdateCustomerBillingInfoResp);

        return (new UpdateCustomerBillingInfoResponse { Success = true },
                (int)ProtoMessageType.UpdateCustomerBillingInfoResp);
    }
}
