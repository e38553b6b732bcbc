namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single document listing the enabled modules of a company by name.
/// </summary>
public class ModuleSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public List<string> EnabledModules { get; set; } = new();
}
