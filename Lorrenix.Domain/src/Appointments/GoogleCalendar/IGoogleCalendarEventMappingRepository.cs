/*
 * Stores GoogleCalendarEventMapping records looked up by appointment id, with upsert, delete by
 * appointment, and lists of pending or all mappings.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public interface IGoogleCalendarEventMappingRepository
{
    Task<GoogleCalendarEventMapping> GetByAppointmentIdAsync(
        AppointmentId appointmentId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// One upsert call either creates a missing mapping or updates an existing one.
    /// </summary>
    Task UpsertAsync(GoogleCalendarEventMapping mapping, CancellationToken cancellationToken = default);

    Task DeleteByAppointmentIdAsync(
        AppointmentId appointmentId,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<GoogleCalendarEventMapping>> GetPendingAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyList<GoogleCalendarEventMapping>> GetAllAsync(CancellationToken cancellationToken = default);
}
