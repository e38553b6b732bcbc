/*
 * Contract reporting, by id, that an appointment was upserted or deleted.
 */
namespace Lorrenix.Application.Appointments;

public interface IAppointmentExternalSyncNotifier
{
    void NotifyUpserted(Guid appointmentId);

    void NotifyDeleted(Guid appointmentId);
}
