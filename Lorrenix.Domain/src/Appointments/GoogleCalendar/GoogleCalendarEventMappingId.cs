/*
 * Wraps a string id; New creates one from a fresh ULID, and ToString returns the bare value.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public sealed record GoogleCalendarEventMappingId(string Value)
{
    public static GoogleCalendarEventMappingId New() =>
        new(Ulid.NewUlid().ToString());

    public override string ToString() => Value;
}
