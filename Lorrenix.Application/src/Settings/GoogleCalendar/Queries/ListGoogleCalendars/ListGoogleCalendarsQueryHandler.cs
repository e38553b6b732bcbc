/*
 * Gets valid tokens from the token refresh service, then passes them to the calendar client to
 * list calendars. Each step returns an ErrorOr.
 */
namespace Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;

using ErrorOr;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

internal sealed class ListGoogleCalendarsQueryHandler
    : IRequestHandler<ListGoogleCalendarsQuery, ErrorOr<IReadOnlyList<GCalCalendarInfo>>>
{
    private readonly ITokenRefreshService _tokens;
    private readonly IGoogleCalendarClient _client;

    public ListGoogleCalendarsQueryHandler(ITokenRefreshService tokens, IGoogleCalendarClient client)
    {
        _tokens = tokens;
        _client = client;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<GCalCalendarInfo>>> Handle(
        ListGoogleCalendarsQuery request, CancellationToken cancellationToken)
    {
        var tokensResult = await _tokens.GetValidTokensAsync(cancellationToken);
        // If the token step fails, its errors are returned as they are and the client is never
        // called. On success, the client's own ErrorOr result is passed through unchanged.
        if (tokensResult.IsError) return tokensResult.Errors;

        return await _client.ListCalendarsAsync(tokensResult.Value, cancellationToken);
    }
}
