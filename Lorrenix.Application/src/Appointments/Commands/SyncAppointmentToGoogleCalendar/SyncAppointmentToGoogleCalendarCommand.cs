/*
 * Request naming the appointment whose calendar event should be pushed to Google Calendar.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;

public sealed record SyncAppointmentToGoogleCalendarCommand(
    Guid AppointmentId) : IRequest<ErrorOr<Success>>;
