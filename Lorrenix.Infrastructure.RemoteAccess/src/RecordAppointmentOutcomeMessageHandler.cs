/*
 * Handles message type 118 and replies with type 119 whether or not it succeeds. It checks the
 * operator session, then parses the appointment GUID, the outcome and the optional rescheduling
 * times. It then sends a RecordAppointmentOutcomeCommand through ISender and maps the result to
 * Success plus any new appointment ID. Each early exit goes through Fail, which carries an Italian
 * error message.
 */
using Google.Protobuf;
using EntglDb.Network;
using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;
using ProtoCommands = Lorrenix.Application.Appointments.Commands;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles RecordAppointmentOutcomeRequest: marks an appointment as Completed, Cancelled,
/// Rescheduled, or NoShow. For the Rescheduled outcome, the optional rescheduledStart /
/// rescheduledEnd fields carry the new appointment slot as ISO-8601 strings; supplying
/// strings that cannot be parsed results in an error response.
/// Requires an authenticated operator session.
/// </summary>
internal sealed class RecordAppointmentOutcomeMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public RecordAppointmentOutcomeMessageHandler(
        ISender sender,
        LiteSessionStore sessions)
    {
        _sender   = sender;
        _sessions = sessions;
    }

    public int MessageType => 118;

    public async Task<(IMessage Response, int MessageType)> HandleAsync(
        IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), 119);

        var request = RecordAppointmentOutcomeRequest.Parser.ParseFrom(context.Payload);

        if (!Guid.TryParse(request.AppointmentId, out var appointmentId))
            return (Fail("ID appuntamento non valido."), 119);

        // The integer is cast directly, so a value with no named AppointmentOutcome member still
        // reaches the command.
        var outcome = (AppointmentOutcome)request.Outcome;

        DateTimeOffset? rescheduledStart = null;
        // An empty field means no value and stays null. Only non-empty text that fails to parse is
        // rejected, and the start and end are parsed independently, so either can be given alone.
        if (!string.IsNullOrEmpty(request.RescheduledStart))
        {
            if (!DateTimeOffset.TryParse(request.RescheduledStart, out var start))
                return (Fail("Data di inizio non valida."), 119);
            rescheduledStart = start;
        }
        DateTimeOffset? rescheduledEnd = null;
        if (!string.IsNullOrEmpty(request.RescheduledEnd))
        {
            if (!DateTimeOffset.TryParse(request.RescheduledEnd, out var end))
                return (Fail("Data di fine non valida."), 119);
            rescheduledEnd = end;
        }

        var command = new ProtoCommands.RecordAppointmentOutcome.RecordAppointmentOutcomeCommand(
            appointmentId, outcome, rescheduledStart, rescheduledEnd);

        var result = await _sender.Send(command, context.CancellationToken);

        // Only the first error's description is returned, even if the result holds several errors.
        if (result.IsError)
            return (Fail(result.FirstError.Description),
                    119);

        // When the result has no new appointment ID, NewAppointmentId is an empty string rather
        // than null.
        return (new RecordAppointmentOutcomeResponse
        {
            Success           = true,
            NewAppointmentId  = result.Value.NewAppointmentId?.ToString() ?? string.Empty
        }, 119);
    }

    private static RecordAppointmentOutcomeResponse Fail(string msg) => new()
    {
        Success      = false,
        ErrorMessage = msg
    };
}
