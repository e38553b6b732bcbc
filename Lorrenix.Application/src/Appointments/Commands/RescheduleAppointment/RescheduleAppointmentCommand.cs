/*
 * Request to move an appointment to a new start and end time with an optional reason; it answers
 * with ErrorOr<Updated>.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RescheduleAppointment;

public sealed record RescheduleAppointmentCommand(
    Guid AppointmentId,
    DateTimeOffset NewStart,
    DateTimeOffset NewEnd,
    string? Reason) : IRequest<ErrorOr<Updated>>;
