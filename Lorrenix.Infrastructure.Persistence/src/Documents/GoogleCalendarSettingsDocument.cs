namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Single Google Calendar settings document; the tokens are stored encrypted.
/// </summary>
public class GoogleCalendarSettingsDocument
{
    public string Id { get; set; } = string.Empty;
    public bool IsConnected { get; set; }
    public string? EncryptedAccessToken { get; set; }
    public string? EncryptedRefreshToken { get; set; }
    public long? TokenExpiryTicks { get; set; }
    public string? CalendarId { get; set; }
    public string? CalendarSummary { get; set; }
    public bool ShowExternalEvents { get; set; }
    public long? ConnectedAtTicks { get; set; }
}
