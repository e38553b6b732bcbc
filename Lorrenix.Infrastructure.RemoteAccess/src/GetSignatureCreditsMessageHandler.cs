/*
 * Reports the remaining signature credits for a cloud company. Unlike the other handlers, it calls
 * an injected LiteSignatureCreditsDelegate instead of an ISender query. It does so after the usual
 * check that the endpoint's session is operator-authenticated.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetSignatureCreditsRequest</c> messages from the
/// <c>Lorrenix.RemoteAccess.Client</c> and replies with the signature credit count
/// for the requested cloud company, or -1 when it is not available.
/// </summary>
internal sealed class GetSignatureCreditsMessageHandler : INetworkMessageHandler
{
    private readonly LiteSignatureCreditsDelegate _getCredits;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)MessageType_Lite.GetSignatureCreditsReq;

    public GetSignatureCreditsMessageHandler(LiteSignatureCreditsDelegate getCredits, LiteSessionStore sessions)
    {
        _getCredits = getCredits;
        _sessions = sessions;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            return (Fail("Operatore non autenticato."), (int)MessageType_Lite.GetSignatureCreditsRes);
        }

        var req = GetSignatureCreditsRequest.Parser.ParseFrom(context.Payload);
        // A null result from the delegate still gives Success = true, with Credits set to -1. For
        // example, a delegate returning 12 sends 12, and one returning null sends -1.
        var credits = await _getCredits(req.CloudCompanyId, context.CancellationToken);

        return (new GetSignatureCreditsResponse
        {
            Success = true,
            Credits = credits ?? -1,
        }, (int)MessageType_Lite.GetSignatureCreditsRes);
    }

    /// <summary>
    /// Failure also sets Credits to -1, so a client reading only Credits sees the same value for
    /// "not authenticated" and "not available".
    /// </summary>
    private static GetSignatureCreditsResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg, Credits = -1 };
}
