namespace Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;

using ErrorOr;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Synaptrix;

/// <summary>Lists all Google Calendars the authenticated account can write to.</summary>
public sealed record ListGoogleCalendarsQuery : IRequest<ErrorOr<IReadOnlyList<GCalCalendarInfo>>>;
