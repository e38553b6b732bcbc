/*
 * Starts the device authorization step by asking the injected flow for a device code and returning
 * its result, value or errors, unchanged.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments.GoogleCalendar;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;

internal sealed class ConnectGoogleCalendarCommandHandler
    : IRequestHandler<ConnectGoogleCalendarCommand, ErrorOr<DeviceAuthorizationResult>>
{
    private readonly IGoogleDeviceAuthFlow _flow;

    public ConnectGoogleCalendarCommandHandler(IGoogleDeviceAuthFlow flow)
    {
        _flow = flow;
    }

    public async ValueTask<ErrorOr<DeviceAuthorizationResult>> Handle(
        ConnectGoogleCalendarCommand request, CancellationToken cancellationToken)
    {
        // Nothing is stored here, so the caller must keep the device code to pass to later polls.
        return await _flow.RequestDeviceCodeAsync(cancellationToken);
    }
}
