namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single settings document of the appointments module; the grouping mode is kept as its enum name.
/// </summary>
public class AppointmentsModuleSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public string AppointmentLabel { get; set; } = string.Empty;
    public int DefaultDurationMinutes { get; set; }
    public string DefaultPlannerGroupingMode { get; set; } = string.Empty;
}
