namespace Lorrenix.Licensing.Model;

/// <summary>
/// The signed content of a licence, as issued by the licence server (JSON, read case-insensitively).
/// </summary>
public sealed class LicensePayload
{
    public Guid LicenseId { get; init; }
    public string CompanyId { get; init; } = string.Empty;
    public string? CompanyName { get; init; }
    public string MachineId { get; init; } = string.Empty;
    public int ValidUntilYear { get; init; }
    public DateTimeOffset IssuedAt { get; init; }
    public DateTimeOffset? ActivatedAt { get; init; }
    public DateTimeOffset? AccessExpiresAtUtc { get; init; }
    public string[]? AllowedModules { get; init; }
}
