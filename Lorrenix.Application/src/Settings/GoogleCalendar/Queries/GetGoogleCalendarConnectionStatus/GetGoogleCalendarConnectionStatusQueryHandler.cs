/*
 * Reads the stored Google Calendar settings and copies the connection and calendar fields into a
 * status reply, without changing anything.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus;

internal sealed class GetGoogleCalendarConnectionStatusQueryHandler
    : IRequestHandler<GetGoogleCalendarConnectionStatusQuery, ErrorOr<GoogleCalendarConnectionStatusDto>>
{
    private readonly IGoogleCalendarSettingsStore _store;

    public GetGoogleCalendarConnectionStatusQueryHandler(IGoogleCalendarSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<GoogleCalendarConnectionStatusDto>> Handle(
        GetGoogleCalendarConnectionStatusQuery request, CancellationToken cancellationToken)
    {
        var settings = await _store.GetAsync(cancellationToken);

        // AccessToken, RefreshToken and TokenExpiry are left out of the copy, so the reply carries
        // no credentials. Each copied field is passed through as stored, including nulls.
        return new GoogleCalendarConnectionStatusDto
        {
            IsConnected = settings.IsConnected,
            CalendarSummary = settings.CalendarSummary,
            CalendarId = settings.CalendarId,
            ShowExternalEvents = settings.ShowExternalEvents,
            ConnectedAt = settings.ConnectedAt,
        };
    }
}
