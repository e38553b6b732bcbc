using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;

/// <summary>
/// Polls Google for the result of a device-code authorisation. The client calls this on
/// each interval tick. Returns one of:
/// <list type="bullet">
///   <item><description><see cref="PollGoogleCalendarAuthResult.IsPending"/> — user has not approved yet.</description></item>
///   <item><description><see cref="PollGoogleCalendarAuthResult.IsSlowDown"/> — apply backoff before next call.</description></item>
///   <item><description><see cref="PollGoogleCalendarAuthResult.IsExpired"/> — user took too long; restart.</description></item>
///   <item><description><see cref="PollGoogleCalendarAuthResult.IsAuthorized"/> — tokens persisted.</description></item>
///   <item><description><see cref="PollGoogleCalendarAuthResult.IsDenied"/> — user rejected access.</description></item>
/// </list>
/// </summary>
public sealed record PollGoogleCalendarAuthCommand(string DeviceCode)
    : IRequest<ErrorOr<PollGoogleCalendarAuthResult>>;

/// <summary>
/// Outcome of a single polling attempt. The handler maps Google's
/// <c>authorization_pending</c> / <c>slow_down</c> codes to friendly states
/// the client can switch on directly.
/// </summary>
public sealed record PollGoogleCalendarAuthResult(
    bool IsAuthorized,
    bool IsPending,
    bool IsSlowDown,
    bool IsExpired,
    bool IsDenied);
