/*
 * Applies a remote operator's attended or no-show outcome, plus optional notes, to an existing
 * appointment. The caller's session is checked first. Next the appointment id and the outcome
 * string are validated; both checks happen before any repository access. The appointment is then
 * loaded and changed in memory, notes first and then the outcome. It is persisted only when both
 * changes succeed, so a rejected outcome leaves nothing saved by this call. Every reply uses the
 * RecordOutcomeResp message type.
 */
using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Appointments;
using AppointmentOutcomeDomain = Lorrenix.Domain.Appointments.AppointmentOutcome;
using ErrorOr;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class RecordOutcomeMessageHandler : INetworkMessageHandler
{
    private readonly IAppointmentRepository _appointments;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<RecordOutcomeMessageHandler> _logger;

    public int MessageType => LorrenixLiteMessageTypes.RecordOutcomeReq;

    public RecordOutcomeMessageHandler(
        IAppointmentRepository appointments,
        LiteSessionStore sessions,
        ILogger<RecordOutcomeMessageHandler> logger)
    {
        _appointments = appointments;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(
        IMessageHandlerContext context)
    {
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning(
                "RecordOutcomeReq from {Remote}: operator not authenticated",
                context.RemoteEndPoint);
            return (Fail("Operatore non autenticato."), LorrenixLiteMessageTypes.RecordOutcomeResp);
        }

        var request = RecordOutcomeRequest.Parser.ParseFrom(context.Payload);

        if (!Guid.TryParse(request.AppointmentId, out var apptGuid))
            return (Fail("ID appuntamento non valido."), LorrenixLiteMessageTypes.RecordOutcomeResp);

        // An unrecognised outcome is rejected before the appointment lookup, so bad input costs no
        // repository call.
        if (!TryMapOutcome(request.Outcome, out var outcome))
        {
            _logger.LogWarning(
                "RecordOutcomeReq from {Remote}: unknown outcome '{Outcome}'",
                context.RemoteEndPoint, request.Outcome);
            return (Fail($"Esito '{request.Outcome}' non riconosciuto."), LorrenixLiteMessageTypes.RecordOutcomeResp);
        }

        var appt = await _appointments.FindByIdAsync(new AppointmentId(apptGuid), context.CancellationToken);
        // The repository reports a missing appointment as null rather than as an error result.
        if (appt is null)
        {
            _logger.LogWarning(
                "RecordOutcomeReq from {Remote}: appointment {Id} not found",
                context.RemoteEndPoint, apptGuid);
            return (Fail("Appuntamento non trovato."), LorrenixLiteMessageTypes.RecordOutcomeResp);
        }

        // Blank or whitespace notes are skipped, so sending no notes never clears existing ones.
        if (!string.IsNullOrWhiteSpace(request.Notes))
        {
            var notesResult = appt.UpdateNotes(request.Notes);
            if (notesResult.IsError)
                return (Fail(notesResult.FirstError.Description), LorrenixLiteMessageTypes.RecordOutcomeResp);
        }

        var result = appt.RecordOutcome(outcome);
        if (result.IsError)
            return (Fail(result.FirstError.Description), LorrenixLiteMessageTypes.RecordOutcomeResp);

        // Reached only after both the notes update and RecordOutcome have succeeded on the
        // in-memory appointment.
        await _appointments.UpdateAsync(appt, context.CancellationToken);

        _logger.LogInformation(
            "RecordOutcomeReq from {Remote}: appointment {Id} → {Outcome}",
            context.RemoteEndPoint, apptGuid, outcome);

        return (new RecordOutcomeResponse { Success = true }, LorrenixLiteMessageTypes.RecordOutcomeResp);
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "Completed" maps to Attended and "NoShow" maps to
    /// NoShow, while "completed" or "Attended" return false. The default branch assigns Attended
    /// only to satisfy the out parameter, and the caller ignores that value.
    /// </summary>
    private static bool TryMapOutcome(string outcomeStr, out AppointmentOutcomeDomain outcome)
    {
        switch (outcomeStr)
        {
            case "Completed": outcome = AppointmentOutcomeDomain.Attended; return true;
            case "NoShow":    outcome = AppointmentOutcomeDomain.NoShow;    return true;
            default:          outcome = AppointmentOutcomeDomain.Attended; return false;
        }
    }

    private static RecordOutcomeResponse Fail(string message) => new()
    {
        Success = false,
        ErrorMessage = message,
    };
}
