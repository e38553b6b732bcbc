/*
 * Answers a remote request for the organisation profile. It rejects endpoints whose session is not
 * operator-authenticated, runs a parameterless GetCompanyQuery through the injected sender, and
 * returns the result serialized to JSON inside a protobuf response. Every path, success or
 * failure, replies with the GetCompanyRes message type.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetCompanyRequest</c> messages from the <c>Lorrenix.RemoteAccess.Client</c> and
/// returns the local operator's organisation profile as JSON.
/// </summary>
internal sealed class GetCompanyMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)MessageType_Lite.GetCompanyReq;

    public GetCompanyMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session and a session that is not authenticated both make this comparison
        // true, because null != true.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            return (Fail("Operatore non autenticato."), (int)MessageType_Lite.GetCompanyRes);
        }

        var result = await _sender.Send(new GetCompanyQuery(), context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description reaches the client; any further errors are
            // dropped.
            return (Fail(result.FirstError.Description), (int)MessageType_Lite.GetCompanyRes);
        }

        return (new GetCompanyResponse
        {
            Success = true,
            CompanyJson = JsonSerializer.Serialize(result.Value),
        }, (int)MessageType_Lite.GetCompanyRes);
    }

    private static GetCompanyResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
