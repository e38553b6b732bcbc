/*
 * Lets an authenticated remote operator run the application's record-customer-consent command. The
 * command arrives as JSON inside a protobuf request and goes through the mediator sender. The
 * resulting consent record DTO is returned to the caller serialized back to JSON. Any error at a
 * step short-circuits to a RecordCustomerConsentResp with Success false.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;
using Lorrenix.Application.Privacy.DTOs;
using Synaptrix;
using ErrorOr;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class RecordCustomerConsentMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => LorrenixLiteMessageTypes.RecordCustomerConsentReq;

    public RecordCustomerConsentMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), LorrenixLiteMessageTypes.RecordCustomerConsentResp);
        var request = RecordCustomerConsentRequest.Parser.ParseFrom(context.Payload);

        // Deserialize returns null only for the JSON literal null; malformed JSON throws rather
        // than reaching the null check.
        var command = JsonSerializer.Deserialize<RecordCustomerConsentCommand>(request.CommandJson);
        if (command is null)
            return (Fail("Payload non valido."), LorrenixLiteMessageTypes.RecordCustomerConsentResp);

        // The handler's ErrorOr result is unwrapped here, and only the first error's description
        // is sent back to the client.
        var result = await _sender.Send<ErrorOr<ConsentRecordDto>>(command, context.CancellationToken);

        if (result.IsError)
            return (Fail(result.FirstError.Description), LorrenixLiteMessageTypes.RecordCustomerConsentResp);

        return (new RecordCustomerConsentResponse
        {
            Success = true,
            RecordJson = JsonSerializer.Serialize(result.Value),
        }, LorrenixLiteMessageTypes.RecordCustomerConsentResp);
    }

    private static RecordCustomerConsentResponse Fail(string msg) => new()
    {
        Success = false,
        ErrorMessage = msg,
    };
}
