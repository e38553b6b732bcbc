/*
 * Defines the stored shape of an appointment together with the history entries it embeds. Times
 * are kept as tick counts rather than DateTime, and both lists start empty, so a new document has
 * no null list unless one is assigned.
 */
namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of an appointment. Times are UTC ticks; Outcome is the enum name.
/// </summary>
public class AppointmentDocument
{
    public Guid Id { get; set; }
    public string SubjectDisplayName { get; set; } = string.Empty;
    public string? SubjectPhone { get; set; }
    public string? SubjectEmail { get; set; }
    public string? SubjectLinkedCustomerId { get; set; }
    public Guid? BillingCustomerId { get; set; }
    public long StartTicks { get; set; }
    public long EndTicks { get; set; }
    public string? Notes { get; set; }
    public Guid? ProductId { get; set; }
    public List<Guid> ResourceIds { get; set; } = new();
    public string? Outcome { get; set; }
    public Guid? RescheduledToAppointmentId { get; set; }
    public Guid? RescheduledFromAppointmentId { get; set; }
    public bool ConsentCollected { get; set; }
    public bool IsRegularized { get; set; }
    public List<AppointmentHistoryEntryDocument> History { get; set; } = new();
    public float[]? Embedding { get; set; }
}

/// <summary>
/// Each entry records one change of the time range: the old start and end beside the new ones, when
/// it happened as ticks, and optionally who made it and why.
/// </summary>
public class AppointmentHistoryEntryDocument
{
    public long ChangedAtTicks { get; set; }
    public long PreviousStartTicks { get; set; }
    public long PreviousEndTicks { get; set; }
    public long NewStartTicks { get; set; }
    public long NewEndTicks { get; set; }
    public Guid? ChangedByOperatorId { get; set; }
    public string? ChangedByOperatorName { get; set; }
    public string? Reason { get; set; }
}
