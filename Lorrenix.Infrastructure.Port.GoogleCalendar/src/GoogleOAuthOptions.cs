namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

/// <summary>
/// Bound through IOptions; both values default to empty strings when no configuration is given.
/// </summary>
public sealed class GoogleOAuthOptions
{
    public string ClientId { get; set; } = string.Empty;
    public string ClientSecret { get; set; } = string.Empty;

    /// <summary>
    /// Base addresses of the OAuth and Calendar servers; null keeps Google's own. Read from
    /// LORRENIX_GOOGLE_OAUTH_URL and LORRENIX_GOOGLE_CALENDAR_URL.
    /// </summary>
    public string? OAuthBaseUrl { get; set; } = Environment.GetEnvironmentVariable("LORRENIX_GOOGLE_OAUTH_URL");
    public string? CalendarBaseUrl { get; set; } = Environment.GetEnvironmentVariable("LORRENIX_GOOGLE_CALENDAR_URL");
}
