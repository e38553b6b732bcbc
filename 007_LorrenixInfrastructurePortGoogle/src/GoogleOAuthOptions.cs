namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

/// <summary>
/// Bound through IOptions; both values default to empty strings when no configuration is given.
/// </summary>
public sealed class GoogleOAuthOptions
{
    public string ClientId { get; set; } = string.Empty;
    public string ClientSecret { get; set; } = string.Empty;
}
