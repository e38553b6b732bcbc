/*
 * Holds an access token, a refresh token and their expiry as one value.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed record GoogleCalendarTokens(string AccessToken, string RefreshToken, DateTimeOffset Expiry);
