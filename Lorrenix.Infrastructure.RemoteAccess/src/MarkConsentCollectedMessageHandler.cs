/*
 * Marks an appointment's consent as collected on behalf of a remote operator. The endpoint's
 * session must hold an authenticated operator and the appointment ID must parse as a Guid before
 * the command goes through the ISender. Every refusal or command error is returned as an
 * unsuccessful MarkConsentCollectedRes built by Fail.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.MarkConsentCollected;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class MarkConsentCollectedMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)CrmSyncMessageType.MarkConsentCollectedReq;

    public MarkConsentCollectedMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), (int)CrmSyncMessageType.MarkConsentCollectedRes);

        var req = MarkConsentCollectedRequest.Parser.ParseFrom(context.Payload);
        // An empty or non-Guid ID is rejected here, before any command is sent.
        if (!Guid.TryParse(req.AppointmentId, out var appointmentId))
            return (Fail("ID appuntamento non valido."), (int)CrmSyncMessageType.MarkConsentCollectedRes);

        var result = await _sender.Send(new MarkConsentCollectedCommand(appointmentId), context.CancellationToken);
        if (result.IsError)
            return (Fail(result.FirstError.Description), (int)CrmSyncMessageType.MarkConsentCollectedRes);

        return (new MarkConsentCollectedResponse { Success = true },
            (int)CrmSyncMessageType.MarkConsentCollectedRes);
    }

    /// <summary>
    /// Builds the failure body shared by all three error paths.
    /// </summary>
    private static MarkConsentCollectedResponse Fail(string msg)
        => new() { Success = false, ErrorMessage = msg };
}
