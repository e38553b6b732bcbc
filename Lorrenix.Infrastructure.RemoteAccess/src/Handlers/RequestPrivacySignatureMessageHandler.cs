/*
 * Handles one incoming network message type by turning an authenticated operator's request into a
 * privacy-signature command. The remote endpoint's session is checked first, then the protobuf
 * payload is parsed, validated and converted into a command sent through the ISender. Rejections
 * and command errors are returned to the client as a response with Success false and a message,
 * not as exceptions. Empty optional strings and an empty PDF payload become null before the
 * command is built.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess.Handlers;

internal sealed class RequestPrivacySignatureMessageHandler
    : INetworkMessageHandler
{
    private const int RequestMessageType  = 142;
    private const int ResponseMessageType = 143;

    private readonly ISender          _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => RequestMessageType;

    public RequestPrivacySignatureMessageHandler(ISender sender, LiteSessionStore sessions)
    { _sender = sender; _sessions = sessions; }

    public async Task<(IMessage? Response, int ResponseType)> HandleAsync(
        IMessageHandlerContext context)
    {
        // A missing session and a session without operator authentication are both rejected,
        // because the null-conditional yields null and null is not equal to true.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), ResponseMessageType);

        var req = RequestPrivacySignatureRequest.Parser.ParseFrom(context.Payload);

        // CompanyId arrives as text and must parse as a Guid before any command is sent.
        if (!Guid.TryParse(req.CompanyId, out var companyId))
            return (Fail("CompanyId non valido."), ResponseMessageType);

        // Protobuf fields default to empty rather than null, so each optional field is mapped back
        // to null when empty.
        var command = new RequestPrivacySignatureCommand(
            req.CustomerId,
            companyId,
            string.IsNullOrEmpty(req.CustomerName)  ? null : req.CustomerName,
            string.IsNullOrEmpty(req.CustomerEmail) ? null : req.CustomerEmail,
            string.IsNullOrEmpty(req.CustomerPhone) ? null : req.CustomerPhone,
            req.PdfBytes.IsEmpty ? null : req.PdfBytes.ToByteArray());

        var result = await _sender.Send(command, context.CancellationToken);
        // When the command fails, only the first error's description reaches the client.
        if (result.IsError)
            return (Fail(result.FirstError.Description), ResponseMessageType);

        // The command's result value is returned as JSON text in ResultJson, so the client has to
        // deserialize it itself.
        return (new RequestPrivacySignatureResponse
        {
            Success    = true,
            ResultJson = JsonSerializer.Serialize(result.Value),
        }, ResponseMessageType);
    }

    private static RequestPrivacySignatureResponse Fail(string msg) => new()
    { Success = false, ErrorMessage = msg };
}
