/*
 * Hands out Google Calendar tokens from the settings store and refreshes them through the
 * device-auth flow when they are within 30 seconds of expiry. A fast path returns stored tokens
 * without locking. Only the refresh path takes a single-entry semaphore, rereads the store and
 * saves the renewed tokens back.
 */
using ErrorOr;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.DTOs;
using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

internal sealed class TokenRefreshService : ITokenRefreshService
{
    private readonly IGoogleCalendarSettingsStore _store;
    private readonly IGoogleDeviceAuthFlow _flow;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public TokenRefreshService(IGoogleCalendarSettingsStore store, IGoogleDeviceAuthFlow flow)
    {
        _store = store;
        _flow = flow;
    }

    public async Task<ErrorOr<GoogleCalendarTokens>> GetValidTokensAsync(CancellationToken cancellationToken = default)
    {
        var s = await _store.GetAsync(cancellationToken);
        if (!s.IsConnected || string.IsNullOrEmpty(s.AccessToken) || string.IsNullOrEmpty(s.RefreshToken))
            return Error.Validation("gcal.not_connected", "Google Calendar non connesso.");

        // A missing expiry counts as never expiring and is reported as DateTimeOffset.MaxValue.
        if (!s.TokenExpiry.HasValue || s.TokenExpiry.Value > DateTimeOffset.UtcNow.AddSeconds(30))
            return new GoogleCalendarTokens(s.AccessToken!, s.RefreshToken!, s.TokenExpiry ?? DateTimeOffset.MaxValue);

        await _gate.WaitAsync(cancellationToken);
        try
        {
            // Riverifica dopo lock (un altro thread potrebbe aver refreshato)
            s = await _store.GetAsync(cancellationToken);
            // Reread under the lock, so a caller that waited behind another caller's refresh
            // returns the saved tokens instead of refreshing again. Unlike the first check, a
            // missing expiry here goes on to a refresh.
            if (s.TokenExpiry.HasValue && s.TokenExpiry.Value > DateTimeOffset.UtcNow.AddSeconds(30))
                return new GoogleCalendarTokens(s.AccessToken!, s.RefreshToken!, s.TokenExpiry.Value);

            var refreshed = await _flow.RefreshTokenAsync(s.RefreshToken!, cancellationToken);
            // A refresh error is returned without touching the store.
            if (refreshed.IsError) return refreshed.Errors;

            s.AccessToken = refreshed.Value.AccessToken;
            s.RefreshToken = refreshed.Value.RefreshToken;
            s.TokenExpiry = refreshed.Value.Expiry;
            await _store.SaveAsync(s, cancellationToken);
            return new GoogleCalendarTokens(s.AccessToken, s.RefreshToken, s.TokenExpiry.Value);
        }
        finally
        {
            _gate.Release();
        }
    }
}
