/*
 * Converts Google Calendar sync mappings between the domain object and the BLite document.
 * Timestamps are stored as UTC ticks and read back as DateTimeOffsets with zero offset, and the
 * sync status is stored as its enum name.
 */
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

/// <summary>
/// Converte fra <see cref="GoogleCalendarEventMapping"/> di dominio e
/// <see cref="GoogleCalendarEventMappingDocument"/> BLite. DateTimeOffset salvati come ticks
/// UTC.
/// </summary>
internal static class GoogleCalendarEventMappingDocumentMapper
{
    internal static GoogleCalendarEventMappingDocument ToDocument(GoogleCalendarEventMapping m) => new()
    {
        Id = m.Id.Value,
        AppointmentId = m.AppointmentId.Value,
        GCalEventId = m.GCalEventId,
        SyncStatus = m.SyncStatus.ToString(),
        LastAttemptedAtTicks = m.LastAttemptedAt.UtcTicks,
        LastSyncedAtTicks = m.LastSyncedAt?.UtcTicks,
        ErrorMessage = m.ErrorMessage
    };

    internal static GoogleCalendarEventMapping ToDomain(GoogleCalendarEventMappingDocument doc) =>
        GoogleCalendarEventMapping.Rehydrate(
            new GoogleCalendarEventMappingId(doc.Id),
            new AppointmentId(doc.AppointmentId),
            doc.GCalEventId,
            Enum.TryParse<GCalSyncStatus>(doc.SyncStatus, out var parsed) ? parsed : GCalSyncStatus.PendingSync,
            new DateTimeOffset(doc.LastAttemptedAtTicks, TimeSpan.Zero),
            doc.LastSyncedAtTicks is {} ls ? new DateTimeOffset(ls, TimeSpan.Zero) : null,
            doc.ErrorMessage);
}
