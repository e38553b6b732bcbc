namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of an appointment resource (room, equipment, operator); Type is the enum name.
/// </summary>
public class AppointmentResourceDocument
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public int? DefaultDurationMinutes { get; set; }
    public bool IsArchived { get; set; }
    public Guid? LinkedOperatorId { get; set; }
    public List<ResourceAvailabilitySlotDocument> Availability { get; set; } = new();
    public float[]? Embedding { get; set; }
}

/// <summary>
/// Day is the DayOfWeek number; From and To are "HH:mm".
/// </summary>
public class ResourceAvailabilitySlotDocument
{
    public int Day { get; set; }
    public string From { get; set; } = string.Empty;
    public string To { get; set; } = string.Empty;
}
