/*
 * Serves the active consent definition to remote clients by running GetConsentDefinitionQuery,
 * once the caller's endpoint has an operator-authenticated session. No request payload is read.
 * The reply carries the query result as a JSON string or, on failure, an error message. It always
 * uses the GetConsentDefinitionRes type, so the client can pair it with its request.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetConsentDefinitionRequest</c> messages from the
/// <c>Lorrenix.RemoteAccess.Client</c> and replies with the active privacy consent definition
/// serialized as JSON.
/// </summary>
internal sealed class GetConsentDefinitionMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)MessageType_Lite.GetConsentDefinitionReq;

    public GetConsentDefinitionMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // Both a null session (an endpoint with no stored session) and an unauthenticated one fail
        // here and skip the query.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            return (Fail("Operatore non autenticato."), (int)MessageType_Lite.GetConsentDefinitionRes);
        }

        var result = await _sender.Send(new GetConsentDefinitionQuery(), context.CancellationToken);

        if (result.IsError)
        {
            return (Fail(result.FirstError.Description), (int)MessageType_Lite.GetConsentDefinitionRes);
        }

        // System.Text.Json default options are used, so property names keep their declared casing
        // in DefinitionJson.
        return (new GetConsentDefinitionResponse
        {
            Success = true,
            DefinitionJson = JsonSerializer.Serialize(result.Value),
        }, (int)MessageType_Lite.GetConsentDefinitionRes);
    }

    private static GetConsentDefinitionResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
