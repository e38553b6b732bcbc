namespace Lorrenix.Application.Settings.GoogleCalendar.DTOs;

/// <summary>
/// Persisted Google Calendar settings.
/// OAuth token fields are sensitive; they should never be returned to the client.
/// </summary>
public sealed class GoogleCalendarSettingsDto
{
    /// <summary>
    /// The shown code sets this to true only after a successful device-code poll. Selecting a
    /// calendar requires it.
    /// </summary>
    public bool IsConnected { get; set; }
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public DateTimeOffset? TokenExpiry { get; set; }

    /// <summary>Target calendar ID, or null if not yet selected.</summary>
    public string? CalendarId { get; set; }
    public string? CalendarSummary { get; set; }

    /// <summary>
    /// A display preference that is independent of the connection. It can be changed while no
    /// account is linked.
    /// </summary>
    public bool ShowExternalEvents { get; set; }
    public DateTimeOffset? ConnectedAt { get; set; }
}
