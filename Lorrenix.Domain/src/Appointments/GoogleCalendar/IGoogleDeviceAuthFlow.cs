/*
 * Device authorization in three steps: request a device code, poll with that code until tokens are
 * issued, then refresh them later using the refresh token.
 */
using ErrorOr;

namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public interface IGoogleDeviceAuthFlow
{
    Task<ErrorOr<DeviceAuthorizationResult>> RequestDeviceCodeAsync(CancellationToken cancellationToken = default);

    Task<ErrorOr<TokenResult>> PollForTokenAsync(
        string deviceCode,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<TokenResult>> RefreshTokenAsync(
        string refreshToken,
        CancellationToken cancellationToken = default);
}
