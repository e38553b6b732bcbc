namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single settings document of the operators module, under a fixed id.
/// </summary>
public class OperatorsModuleSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public long? InactivityTimeoutSeconds { get; set; }
}
