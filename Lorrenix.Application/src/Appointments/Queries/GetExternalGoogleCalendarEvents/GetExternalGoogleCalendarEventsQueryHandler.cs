/*
 * Fetches events from the configured Google Calendar for a time window so they can be overlaid on
 * the appointment view. It checks the module switch, then the stored settings, then obtains
 * tokens, and only then calls the calendar client. Every disabled or unconfigured state yields an
 * empty list rather than an error.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.GetExternalGoogleCalendarEvents;

internal sealed class GetExternalGoogleCalendarEventsQueryHandler(
    IModuleRegistry modules,
    IGoogleCalendarSettingsStore settings,
    ITokenRefreshService tokens,
    IGoogleCalendarClient client)
    : IRequestHandler<GetExternalGoogleCalendarEventsQuery, ErrorOr<IReadOnlyList<GCalEventDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<GCalEventDto>>> Handle(
        GetExternalGoogleCalendarEventsQuery request, CancellationToken cancellationToken)
    {
        // Module-off or not configured -> no overlay; the UI stays internal-only.
        if (!modules.IsEnabled(LorrenixModule.GoogleCalendarSync))
        {
            return Array.Empty<GCalEventDto>();
        }

        var current = await settings.GetAsync(cancellationToken);
        // All three conditions must hold; a blank or whitespace calendar id counts as
        // unconfigured, so no token or network work happens.
        if (!current.IsConnected || !current.ShowExternalEvents ||
            string.IsNullOrWhiteSpace(current.CalendarId))
        {
            return Array.Empty<GCalEventDto>();
        }

        var tokensResult = await tokens.GetValidTokensAsync(cancellationToken);
        if (tokensResult.IsError)
        {
            // Token and client failures pass through as their original errors, unlike the empty
            // results for disabled states.
            return tokensResult.Errors;
        }

        var events = await client.ListEventsAsync(
            tokensResult.Value, current.CalendarId, request.From, request.To, cancellationToken);
        if (events.IsError)
        {
            return events.Errors;
        }

        // Belt to the port's suspenders: never return our own event as an
        // "external" one, even if the adapter hands one back.
        return events.Value.Where(e => string.IsNullOrEmpty(e.LorrenixId)).ToList();
    }
}
