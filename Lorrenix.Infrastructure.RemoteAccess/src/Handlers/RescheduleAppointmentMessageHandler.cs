/*
 * Handles one incoming network message type by turning an authenticated operator's request into a
 * reschedule-appointment command sent through the ISender. The handler checks the session, parses
 * the protobuf payload, and validates the appointment ID and both dates before dispatching.
 * Invalid input and command errors come back as a response with Success false and a message. On
 * success the response carries only the flag and no data.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.RescheduleAppointment;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess.Handlers;

internal sealed class RescheduleAppointmentMessageHandler
    : INetworkMessageHandler
{
    private const int RequestMessageType  = 116;
    private const int ResponseMessageType = 117;

    private readonly ISender          _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => RequestMessageType;

    public RescheduleAppointmentMessageHandler(ISender sender, LiteSessionStore sessions)
    { _sender = sender; _sessions = sessions; }

    public async Task<(IMessage? Response, int ResponseType)> HandleAsync(
        IMessageHandlerContext context)
    {
        // A missing session fails the check just like an unauthenticated one, since null is not
        // equal to true.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), ResponseMessageType);

        var req = RescheduleAppointmentRequest.Parser.ParseFrom(context.Payload);

        if (!Guid.TryParse(req.AppointmentId, out var appointmentId))
            return (Fail("ID appuntamento non valido."), ResponseMessageType);

        // Both the new start and the new end must parse. One invalid date rejects the whole
        // request, and no command is sent.
        if (!DateTimeOffset.TryParse(req.NewStart, out var newStart) ||
            !DateTimeOffset.TryParse(req.NewEnd,   out var newEnd))
            return (Fail("Date non valide."), ResponseMessageType);

        // An empty reason is passed as null, because protobuf strings default to empty.
        var result = await _sender.Send(
            new RescheduleAppointmentCommand(
                appointmentId, newStart, newEnd,
                string.IsNullOrEmpty(req.Reason) ? null : req.Reason),
            context.CancellationToken);

        // Only the first error's description is sent back.
        if (result.IsError)
            return (Fail(result.FirstError.Description), ResponseMessageType);

        return (new RescheduleAppointmentResponse { Success = true },
            ResponseMessageType);
    }

    private static RescheduleAppointmentResponse Fail(string msg) => new()
    { Success = false, ErrorMessage = msg };
}
