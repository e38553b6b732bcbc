/*
 * Reports an appointment's Google Calendar sync state by reading its event mapping and copying
 * status, last sync time and error message into the DTO.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetAppointmentGoogleCalendarSyncStatus;

internal sealed class GetAppointmentGoogleCalendarSyncStatusQueryHandler(
    IGoogleCalendarEventMappingRepository mappings)
    : IRequestHandler<GetAppointmentGoogleCalendarSyncStatusQuery, ErrorOr<AppointmentGCalSyncStatusDto>>
{
    public async ValueTask<ErrorOr<AppointmentGCalSyncStatusDto>> Handle(
        GetAppointmentGoogleCalendarSyncStatusQuery request, CancellationToken cancellationToken)
    {
        var appointmentId = new AppointmentId(request.AppointmentId);
        var mapping = await mappings.GetByAppointmentIdAsync(appointmentId, cancellationToken);
        // A missing mapping is a success, not an error: callers get HasMapping false with the
        // other fields left null.
        if (mapping is null)
        {
            return new AppointmentGCalSyncStatusDto { HasMapping = false };
        }

        // Values are copied unchanged, so a null LastSyncedAt or ErrorMessage on the mapping stays
        // null.
        return new AppointmentGCalSyncStatusDto
        {
            HasMapping = true,
            Status = mapping.SyncStatus,
            LastSyncedAt = mapping.LastSyncedAt,
            ErrorMessage = mapping.ErrorMessage
        };
    }
}
