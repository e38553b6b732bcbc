namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single settings document with the accountant's e-mail.
/// </summary>
public class AccountantSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public string? Email { get; set; }
}
