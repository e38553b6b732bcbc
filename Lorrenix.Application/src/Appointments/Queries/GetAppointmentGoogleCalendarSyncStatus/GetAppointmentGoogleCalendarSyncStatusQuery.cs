/*
 * Defines the query and result shape for an appointment's calendar sync state; when HasMapping is
 * false the other three properties stay null.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAppointmentGoogleCalendarSyncStatus;

public sealed record GetAppointmentGoogleCalendarSyncStatusQuery(Guid AppointmentId) : IRequest<ErrorOr<AppointmentGCalSyncStatusDto>>;

public sealed class AppointmentGCalSyncStatusDto
{
    public bool HasMapping { get; set; }

    public GCalSyncStatus? Status { get; set; }

    public DateTimeOffset? LastSyncedAt { get; set; }

    public string? ErrorMessage { get; set; }
}
