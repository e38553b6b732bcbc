/*
 * Disconnects Google Calendar by delegating to the settings store's reset call and then reporting
 * success. No state is checked first, and any exception from the store propagates instead of
 * becoming an error.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar;

internal sealed class DisconnectGoogleCalendarCommandHandler
    : IRequestHandler<DisconnectGoogleCalendarCommand, ErrorOr<Success>>
{
    private readonly IGoogleCalendarSettingsStore _store;

    public DisconnectGoogleCalendarCommandHandler(IGoogleCalendarSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        DisconnectGoogleCalendarCommand request, CancellationToken cancellationToken)
    {
        await _store.ResetConnectionAsync(cancellationToken);
        return Result.Success;
    }
}
