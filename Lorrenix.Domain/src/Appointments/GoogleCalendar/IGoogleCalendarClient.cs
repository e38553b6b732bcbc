/*
 * Declares the Google Calendar operations used for appointments: listing calendars, and creating,
 * updating, deleting and listing events. Every call takes a GoogleCalendarTokens value for
 * authorization. Results come back as ErrorOr values rather than bare ones, so each failure
 * reaches the caller as data.
 */
using ErrorOr;

namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public interface IGoogleCalendarClient
{
    Task<ErrorOr<IReadOnlyList<GCalCalendarInfo>>> ListCalendarsAsync(
        GoogleCalendarTokens tokens,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// On success returns the new event's id string, which callers need to keep, since
    /// UpdateEventAsync and DeleteEventAsync both take that id.
    /// </summary>
    Task<ErrorOr<string>> CreateEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        Appointment appointment,
        string lorrenixId,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<Updated>> UpdateEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        string eventId,
        Appointment appointment,
        string lorrenixId,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<Deleted>> DeleteEventAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        string eventId,
        CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<GCalEventDto>>> ListEventsAsync(
        GoogleCalendarTokens tokens,
        string calendarId,
        DateTimeOffset from,
        DateTimeOffset to,
        CancellationToken cancellationToken = default);
}
