/*
 * Moves an existing appointment to new times and records the current operator as author when one
 * is present. It then saves the appointment and asks the calendar mirror to upsert the event. A
 * missing appointment gives NotFound, and domain errors from Reschedule are returned without
 * saving or notifying.
 */
using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RescheduleAppointment;

internal sealed class RescheduleAppointmentCommandHandler(
    IAppointmentRepository repository,
    ICurrentOperatorContext currentOperator,
    IAppointmentExternalSyncNotifier externalSync)
    : IRequestHandler<RescheduleAppointmentCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(RescheduleAppointmentCommand request, CancellationToken cancellationToken)
    {
        var appointment = await repository.FindByIdAsync(new AppointmentId(request.AppointmentId), cancellationToken);
        if (appointment is null)
        {
            return Error.NotFound("Appointment.NotFound", $"Appuntamento '{request.AppointmentId}' non trovato.");
        }

        // Nome/Id dell'operatore corrente: e' l'autore della riprogrammazione.
        var op = currentOperator.Current;
        // op?.Id and op?.Name give null when there is no current operator, and the reschedule is
        // not refused for that.
        var result = appointment.Reschedule(
            request.NewStart,
            request.NewEnd,
            changedByOperatorId: op?.Id,
            changedByOperatorName: op?.Name,
            reason: request.Reason);
        if (result.IsError)
        {
            return result.Errors;
        }

        // The notification follows the save, so the mirror is asked to update only after the new
        // times are stored.
        await repository.UpdateAsync(appointment, cancellationToken);
        // La riprogrammazione sposta l'evento: il mirror va aggiornato.
        externalSync.NotifyUpserted(appointment.Id.Value);

        return Result.Updated;
    }
}
