/*
 * Handles request type 122 by flipping the regularized flag of one appointment. It rejects peers
 * without an authenticated operator session, decodes the protobuf request, checks the appointment
 * id, and sends a ToggleAppointmentRegularizedCommand through the sender. Success and failure
 * alike come back as response type 123, carrying the command's first error text when it fails.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>Risposta al tipo 122 — Toggle Regolarizzato (solo estetica).</summary>
internal sealed class ToggleAppointmentRegularizedMessageHandler : INetworkMessageHandler
{
    private const int RequestType  = 122;
    private const int ResponseType = 123;

    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => RequestType;

    public ToggleAppointmentRegularizedMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender   = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        // A null session and an unauthenticated one are rejected alike, before the payload is
        // decoded.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), ResponseType);

        var req = ToggleAppointmentRegularizedRequest.Parser.ParseFrom(context.Payload);

        // The id arrives as a string; a value that is not a GUID, such as an empty string, is
        // rejected before any command is sent.
        if (!Guid.TryParse(req.AppointmentId, out var appointmentId))
            return (Fail("ID appuntamento non valido."), ResponseType);

        var result = await _sender.Send(
            new ToggleAppointmentRegularizedCommand(appointmentId),
            context.CancellationToken);

        if (result.IsError)
            return (Fail(result.FirstError.Description), ResponseType);

        // Success carries no data beyond the flag.
        return (new ToggleAppointmentRegularizedResponse { Success = true },
                ResponseType);
    }

    private static ToggleAppointmentRegularizedResponse Fail(string msg) => new()
    {
        Success      = false,
        ErrorMessage = msg
    };
}
