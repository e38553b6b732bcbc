using ErrorOr;

using Lorrenix.Domain.Appointments.GoogleCalendar;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;

/// <summary>
/// Step 1 of the OAuth 2.0 Device Authorization Grant. Requests a device code
/// from Google and returns it with a short user code for the device to display.
/// The client is expected to call <c>PollGoogleCalendarAuthCommand</c> until the
/// user approves or the code expires.
/// </summary>
public sealed record ConnectGoogleCalendarCommand() : IRequest<ErrorOr<DeviceAuthorizationResult>>;
