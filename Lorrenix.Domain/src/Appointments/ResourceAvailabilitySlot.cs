/*
 * A weekly day and time range; IsValid requires To strictly after From.
 */
namespace Lorrenix.Domain.Appointments;

public sealed record ResourceAvailabilitySlot(DayOfWeek Day, TimeOnly From, TimeOnly To)
{
    public bool IsValid => To > From;
}
