/*
 * Tracks the sync state that links one appointment to an external calendar event id. Create builds
 * a new mapping with a fresh id and stamps the current UTC time as the attempt time. The Mark
 * methods then move the status and refresh LastAttemptedAt on each call. Rehydrate restores stored
 * values exactly, including old timestamps.
 */
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed class GoogleCalendarEventMapping : Entity<GoogleCalendarEventMappingId>
{
    public AppointmentId AppointmentId { get; private set; } = default!;
    public string GCalEventId { get; private set; } = string.Empty;
    public GCalSyncStatus SyncStatus { get; private set; }
    public DateTimeOffset LastAttemptedAt { get; private set; }
    public DateTimeOffset? LastSyncedAt { get; private set; }
    public string? ErrorMessage { get; private set; }

    /// <summary>
    /// Private, so instances come only from Create or Rehydrate.
    /// </summary>
    private GoogleCalendarEventMapping(GoogleCalendarEventMappingId id) : base(id) { }

    public static GoogleCalendarEventMapping Create(
        AppointmentId appointmentId,
        string gcalEventId,
        GCalSyncStatus status,
        DateTimeOffset? lastSyncedAt = null,
        string? errorMessage = null) =>
        new(GoogleCalendarEventMappingId.New())
        {
            AppointmentId = appointmentId,
            GCalEventId = gcalEventId,
            SyncStatus = status,
            LastAttemptedAt = DateTimeOffset.UtcNow,
            LastSyncedAt = lastSyncedAt,
            ErrorMessage = errorMessage
        };

    /// <summary>
    /// LastSyncedAt is set equal to LastAttemptedAt, so both hold the same instant, and any earlier
    /// error is cleared.
    /// </summary>
    public void MarkSynced(string gcalEventId)
    {
        GCalEventId = gcalEventId;
        SyncStatus = GCalSyncStatus.Synced;
        LastAttemptedAt = DateTimeOffset.UtcNow;
        LastSyncedAt = LastAttemptedAt;
        ErrorMessage = null;
    }

    /// <summary>
    /// Leaves GCalEventId and LastSyncedAt unchanged; calling it with no message clears the
    /// previous error.
    /// </summary>
    public void MarkPending(string? errorMessage = null)
    {
        SyncStatus = GCalSyncStatus.PendingSync;
        LastAttemptedAt = DateTimeOffset.UtcNow;
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// LastSyncedAt is kept, so the last successful sync time survives a failure.
    /// </summary>
    public void MarkFailed(string errorMessage)
    {
        SyncStatus = GCalSyncStatus.Failed;
        LastAttemptedAt = DateTimeOffset.UtcNow;
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// Uses the stored LastAttemptedAt rather than now, so loading a mapping does not count as a
    /// new attempt.
    /// </summary>
    public static GoogleCalendarEventMapping Rehydrate(
        GoogleCalendarEventMappingId id,
        AppointmentId appointmentId,
        string gcalEventId,
        GCalSyncStatus status,
        DateTimeOffset lastAttemptedAt,
        DateTimeOffset? lastSyncedAt,
        string? errorMessage) =>
        new(id)
        {
            AppointmentId = appointmentId,
            GCalEventId = gcalEventId,
            SyncStatus = status,
            LastAttemptedAt = lastAttemptedAt,
            LastSyncedAt = lastSyncedAt,
            ErrorMessage = errorMessage
        };
}
