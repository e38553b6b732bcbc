/*
 * Defines result records for a device authorization step and for issued tokens with their expiry.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed record DeviceAuthorizationResult(
    string DeviceCode,
    string UserCode,
    string VerificationUrl,
    int ExpiresInSeconds,
    int IntervalSeconds);

public sealed record TokenResult(string AccessToken, string RefreshToken, DateTimeOffset Expiry);
