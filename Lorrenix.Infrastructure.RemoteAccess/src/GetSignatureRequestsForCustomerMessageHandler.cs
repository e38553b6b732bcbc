/*
 * Returns every e-signature request recorded for a customer. Once the endpoint's session is
 * confirmed as operator-authenticated, it reads the customer id from the protobuf payload and runs
 * GetSignatureRequestsForCustomerQuery. The result goes back as a single JSON string in
 * RecordsJson rather than as typed protobuf records.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetSignatureRequestsForCustomerRequest</c> messages from the
/// <c>Lorrenix.RemoteAccess.Client</c> and replies with all e-signature requests
/// for the given customer as JSON.
/// </summary>
internal sealed class GetSignatureRequestsForCustomerMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)MessageType_Lite.GetSignatureRequestsForCustomerReq;

    public GetSignatureRequestsForCustomerMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // An endpoint with no session and one whose operator is not authenticated get the same
        // rejection, before the payload is read.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            return (Fail("Operatore non autenticato."), (int)MessageType_Lite.GetSignatureRequestsForCustomerRes);
        }

        var req = GetSignatureRequestsForCustomerRequest.Parser.ParseFrom(context.Payload);
        var result = await _sender.Send(
            new GetSignatureRequestsForCustomerQuery(req.CustomerId),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description is forwarded; both failure paths reply with the
            // same response type as success.
            return (Fail(result.FirstError.Description), (int)MessageType_Lite.GetSignatureRequestsForCustomerRes);
        }

        // Serialized with default System.Text.Json options, so the client must deserialize into a
        // type with matching property names.
        return (new GetSignatureRequestsForCustomerResponse
        {
            Success = true,
            RecordsJson = JsonSerializer.Serialize(result.Value),
        }, (int)MessageType_Lite.GetSignatureRequestsForCustomerRes);
    }

    private static GetSignatureRequestsForCustomerResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
