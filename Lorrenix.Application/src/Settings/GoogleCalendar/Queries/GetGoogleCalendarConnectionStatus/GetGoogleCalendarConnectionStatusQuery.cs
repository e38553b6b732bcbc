/*
 * Defines the status query and the reply it returns.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus;

public sealed record GetGoogleCalendarConnectionStatusQuery() : IRequest<ErrorOr<GoogleCalendarConnectionStatusDto>>;

/// <summary>
/// Holds only the non-token fields of the stored settings, so callers of the query never receive
/// access or refresh tokens.
/// </summary>
public sealed class GoogleCalendarConnectionStatusDto
{
    public bool IsConnected { get; set; }
    public string? CalendarSummary { get; set; }
    public string? CalendarId { get; set; }
    public bool ShowExternalEvents { get; set; }
    public DateTimeOffset? ConnectedAt { get; set; }
}
