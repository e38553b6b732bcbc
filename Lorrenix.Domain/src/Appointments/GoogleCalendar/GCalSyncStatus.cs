/*
 * Three Google Calendar sync states, numbered from zero in declaration order.
 */
namespace Lorrenix.Domain.Appointments.GoogleCalendar;

public enum GCalSyncStatus
{
    Synced,
    PendingSync,
    Failed
}
