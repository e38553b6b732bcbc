/*
 * Stores Google Calendar settings as one DTO that is read and saved whole, plus a separate call
 * that resets the calendar connection.
 */
using Lorrenix.Application.Settings.GoogleCalendar.DTOs;

namespace Lorrenix.Application.Settings.GoogleCalendar;

public interface IGoogleCalendarSettingsStore
{
    Task<GoogleCalendarSettingsDto> GetAsync(CancellationToken cancellationToken = default);
    Task SaveAsync(GoogleCalendarSettingsDto settings, CancellationToken cancellationToken = default);
    Task ResetConnectionAsync(CancellationToken cancellationToken = default);
}
