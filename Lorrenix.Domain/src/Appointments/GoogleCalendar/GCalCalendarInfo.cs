/*
 * Describes one calendar by id and summary, and flags whether it is primary.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed record GCalCalendarInfo(string Id, string Summary, bool IsPrimary);
