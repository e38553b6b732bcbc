/*
 * Polls the device flow once for tokens and turns the outcome into a result with exactly one flag
 * set. Pending, slow-down, expired and denied errors become ordinary results, and any other error
 * is passed back as errors. On success the tokens are written into the stored settings before the
 * handler reports authorized.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments.GoogleCalendar;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;

internal sealed class PollGoogleCalendarAuthCommandHandler
    : IRequestHandler<PollGoogleCalendarAuthCommand, ErrorOr<PollGoogleCalendarAuthResult>>
{
    private readonly IGoogleCalendarSettingsStore _store;
    private readonly IGoogleDeviceAuthFlow _flow;

    public PollGoogleCalendarAuthCommandHandler(
        IGoogleCalendarSettingsStore store,
        IGoogleDeviceAuthFlow flow)
    {
        _store = store;
        _flow = flow;
    }

    public async ValueTask<ErrorOr<PollGoogleCalendarAuthResult>> Handle(
        PollGoogleCalendarAuthCommand request, CancellationToken cancellationToken)
    {
        var pollResult = await _flow.PollForTokenAsync(request.DeviceCode, cancellationToken);

        if (pollResult.IsError)
        {
            var error = pollResult.FirstError;
            // Only the first error's code is examined. A code outside the four listed returns
            // every error from the flow to the caller instead of a result.
            return error.Code switch
            {
                "oauth.authorization_pending" => new PollGoogleCalendarAuthResult(
                    IsAuthorized: false, IsPending: true, IsSlowDown: false, IsExpired: false, IsDenied: false),
                "oauth.slow_down" => new PollGoogleCalendarAuthResult(
                    IsAuthorized: false, IsPending: false, IsSlowDown: true, IsExpired: false, IsDenied: false),
                "oauth.expired_token" => new PollGoogleCalendarAuthResult(
                    IsAuthorized: false, IsPending: false, IsSlowDown: false, IsExpired: true, IsDenied: false),
                "oauth.access_denied" => new PollGoogleCalendarAuthResult(
                    IsAuthorized: false, IsPending: false, IsSlowDown: false, IsExpired: false, IsDenied: true),
                _ => (ErrorOr<PollGoogleCalendarAuthResult>)pollResult.Errors,
            };
        }

        // Authorisation successful — persist tokens.
        var tokens = pollResult.Value;
        // The stored settings are loaded and modified rather than replaced, so CalendarId,
        // CalendarSummary and ShowExternalEvents keep their values across a reconnect. ConnectedAt
        // is stamped in UTC just before saving.
        var settings = await _store.GetAsync(cancellationToken);
        settings.AccessToken = tokens.AccessToken;
        settings.RefreshToken = tokens.RefreshToken;
        settings.TokenExpiry = tokens.Expiry;
        settings.IsConnected = true;
        settings.ConnectedAt = DateTimeOffset.UtcNow;
        await _store.SaveAsync(settings, cancellationToken);

        return new PollGoogleCalendarAuthResult(
            IsAuthorized: true, IsPending: false, IsSlowDown: false, IsExpired: false, IsDenied: false);
    }
}
