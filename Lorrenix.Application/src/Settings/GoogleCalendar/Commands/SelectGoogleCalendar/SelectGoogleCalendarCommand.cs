/*
 * Carries the calendar ID and display summary chosen by the user.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;

public sealed record SelectGoogleCalendarCommand(string CalendarId, string CalendarSummary)
    : IRequest<ErrorOr<Success>>;
