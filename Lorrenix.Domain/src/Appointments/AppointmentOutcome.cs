/*
 * Four outcome values for an appointment, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Appointments;

public enum AppointmentOutcome
{
    Attended,
    LateArrival,
    NoShow,
    Rescheduled
}
