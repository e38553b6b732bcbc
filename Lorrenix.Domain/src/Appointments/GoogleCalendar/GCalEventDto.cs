/*
 * Carries one calendar event's id, summary, description, start, end and LorrenixId value.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed record GCalEventDto(
    string EventId,
    string Summary,
    string Description,
    DateTimeOffset Start,
    DateTimeOffset End,
    string LorrenixId);
