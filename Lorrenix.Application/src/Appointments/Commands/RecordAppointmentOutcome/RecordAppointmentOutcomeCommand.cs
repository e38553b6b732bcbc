/*
 * Request to record an appointment's outcome; the handler requires and uses the rescheduled start
 * and end only for Rescheduled.
 */
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RecordAppointmentOutcome;

public sealed record RecordAppointmentOutcomeCommand(
    Guid AppointmentId,
    AppointmentOutcome Outcome,
    DateTimeOffset? RescheduledStart,
    DateTimeOffset? RescheduledEnd) : IRequest<ErrorOr<RecordOutcomeResultDto>>;
