/*
 * Strongly typed Guid identifier for appointment resources. Parse relies on Guid.Parse, and
 * ToString returns the bare Guid.
 */
namespace Lorrenix.Domain.Appointments;

public sealed record AppointmentResourceId(Guid Value)
{
    public static AppointmentResourceId New() => new(Guid.NewGuid());
    public static AppointmentResourceId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
