/*
 * Stores the user's chosen calendar after checking that an ID was given and that an account is
 * connected. All other settings are saved back as loaded.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;

internal sealed class SelectGoogleCalendarCommandHandler
    : IRequestHandler<SelectGoogleCalendarCommand, ErrorOr<Success>>
{
    private readonly IGoogleCalendarSettingsStore _store;

    public SelectGoogleCalendarCommandHandler(IGoogleCalendarSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        SelectGoogleCalendarCommand request, CancellationToken cancellationToken)
    {
        // This check runs before the store is read, so a blank or whitespace ID fails without any
        // I/O. The summary is never checked and may be null or empty.
        if (string.IsNullOrWhiteSpace(request.CalendarId))
        {
            return Error.Validation("GoogleCalendar.NoCalendar",
                "Seleziona un calendario.");
        }

        var settings = await _store.GetAsync(cancellationToken);
        if (!settings.IsConnected)
        {
            return Error.Validation("GoogleCalendar.NotConnected",
                "Connetti prima il tuo account Google.");
        }

        settings.CalendarId = request.CalendarId;
        settings.CalendarSummary = request.CalendarSummary;
        await _store.SaveAsync(settings, cancellationToken);
        return Result.Success;
    }
}
