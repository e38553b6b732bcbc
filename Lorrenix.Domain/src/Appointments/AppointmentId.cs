/*
 * Strongly typed wrapper around a Guid that identifies an appointment.
 */
namespace Lorrenix.Domain.Appointments;

public sealed record AppointmentId(Guid Value)
{
    public static AppointmentId New() => new(Guid.NewGuid());
    public static AppointmentId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
