/*
 * Sets the ShowExternalEvents flag in the stored settings by loading, changing and saving them.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents;

internal sealed class SetShowExternalEventsCommandHandler
    : IRequestHandler<SetShowExternalEventsCommand, ErrorOr<Success>>
{
    private readonly IGoogleCalendarSettingsStore _store;

    public SetShowExternalEventsCommandHandler(IGoogleCalendarSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        SetShowExternalEventsCommand request, CancellationToken cancellationToken)
    {
        // No connection check is made, so the flag can be set while disconnected. The other stored
        // fields are written back as loaded.
        var settings = await _store.GetAsync(cancellationToken);
        settings.ShowExternalEvents = request.Enabled;
        await _store.SaveAsync(settings, cancellationToken);
        return Result.Success;
    }
}
