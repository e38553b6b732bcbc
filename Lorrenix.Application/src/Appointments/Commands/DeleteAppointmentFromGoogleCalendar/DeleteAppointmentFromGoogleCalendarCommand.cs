/*
 * Request naming an appointment by its Guid, answered with Success or errors.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar;

public sealed record DeleteAppointmentFromGoogleCalendarCommand(Guid AppointmentId)
    : IRequest<ErrorOr<Success>>;
