namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single settings document of the Tessera Sanitaria (STS) submissions.
/// </summary>
public class TesseraSanitariaSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public bool IsTest { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? PinCode { get; set; }
    public string? OpzionaleEntratel { get; set; }
}
