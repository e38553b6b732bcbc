/*
 * Applies a full edit to an existing appointment and, once it is saved, tells the external sync
 * notifier that the appointment changed. The subject is validated before any setter runs, and the
 * remaining fields are then copied over. The time range is applied last, and it is the only setter
 * whose result is checked.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.UpdateAppointment;

internal sealed class UpdateAppointmentCommandHandler(
    IAppointmentRepository repository,
    IAppointmentExternalSyncNotifier externalSync)
    : IRequestHandler<UpdateAppointmentCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdateAppointmentCommand request, CancellationToken cancellationToken)
    {
        Appointment? appointment = await repository.FindByIdAsync(
            new AppointmentId(request.AppointmentId), cancellationToken);

        if (appointment is null)
            return Error.NotFound(
                "Appointment.NotFound",
                $"Appuntamento '{request.AppointmentId}' non trovato.");

        // The subject is built from the four request fields first; if it is invalid, the
        // appointment is left untouched and the subject's errors are returned.
        ErrorOr<AppointmentSubject> subjectResult = AppointmentSubject.Create(
            request.SubjectDisplayName,
            request.SubjectPhone,
            request.SubjectEmail,
            request.SubjectLinkedCustomerId);

        if (subjectResult.IsError)
            return subjectResult.Errors;

        appointment.UpdateSubject(subjectResult.Value);
        appointment.UpdateBillingCustomer(request.BillingCustomerId);
        appointment.UpdateProduct(request.ProductId);
        appointment.UpdateResources(request.ResourceIds);
        appointment.UpdateNotes(request.Notes);

        // If the new range is rejected, the earlier setters have already changed the loaded
        // object. The handler still returns before UpdateAsync, so nothing from this request is
        // saved here and no notification is sent.
        ErrorOr<Updated> timeRangeResult = appointment.UpdateTimeRange(request.Start, request.End);
        if (timeRangeResult.IsError)
            return timeRangeResult.Errors;

        await repository.UpdateAsync(appointment, cancellationToken);

        // The notification is sent only after a successful save, and it passes the raw Guid.
        externalSync.NotifyUpserted(appointment.Id.Value);

        return Result.Updated;
    }
}
