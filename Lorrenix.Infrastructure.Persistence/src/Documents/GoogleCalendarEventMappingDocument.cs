namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Link between an appointment and its Google Calendar event; times are UTC ticks.
/// </summary>
public class GoogleCalendarEventMappingDocument
{
    public string Id { get; set; } = string.Empty;
    public Guid AppointmentId { get; set; }
    public string? GCalEventId { get; set; }
    public string? SyncStatus { get; set; }
    public long LastAttemptedAtTicks { get; set; }
    public long? LastSyncedAtTicks { get; set; }
    public string? ErrorMessage { get; set; }
}
