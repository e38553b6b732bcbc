/*
 * Returns usable Google Calendar tokens, or an ErrorOr error when they can't be obtained.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Application.Settings.GoogleCalendar;

public interface ITokenRefreshService
{
    Task<ErrorOr<GoogleCalendarTokens>> GetValidTokensAsync(CancellationToken cancellationToken = default);
}
