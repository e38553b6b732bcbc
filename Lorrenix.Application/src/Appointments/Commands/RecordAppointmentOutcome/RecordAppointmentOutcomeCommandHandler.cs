/*
 * Records an outcome on an existing appointment and, for a reschedule, creates its follow-up. A
 * Rescheduled outcome builds a new appointment that copies the subject, notes, billing customer,
 * product and resources, takes the new times and receives the old id as its last argument. The
 * handler adds it, then records the outcome on the old appointment with the new id; any other
 * outcome is recorded directly. After saving, the calendar mirror is notified. If DataPrivacy is
 * enabled and the subject has a linked customer, an audit entry is written. The reply carries the
 * new appointment id, which is null unless the outcome is Rescheduled.
 */
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RecordAppointmentOutcome;

internal sealed class RecordAppointmentOutcomeCommandHandler(
    IAppointmentRepository repository,
    IModuleRegistry modules,
    IAuditService audit,
    IAppointmentExternalSyncNotifier externalSync)
    : IRequestHandler<RecordAppointmentOutcomeCommand, ErrorOr<RecordOutcomeResultDto>>
{
    public async ValueTask<ErrorOr<RecordOutcomeResultDto>> Handle(RecordAppointmentOutcomeCommand request, CancellationToken cancellationToken)
    {
        var appointment = await repository.FindByIdAsync(new AppointmentId(request.AppointmentId), cancellationToken);
        if (appointment is null)
        {
            return Error.NotFound("Appointment.NotFound", $"Appuntamento '{request.AppointmentId}' non trovato.");
        }

        Guid? newAppointmentId = null;

        if (request.Outcome == AppointmentOutcome.Rescheduled)
        {
            // Both times must be present, and the check comes before any write.
            if (request.RescheduledStart is null || request.RescheduledEnd is null)
            {
                return Error.Validation("Appointment.MissingRescheduleTime",
                    "Per l'esito 'Spostato' sono obbligatori il nuovo orario di inizio e fine.");
            }

            var newApptResult = Appointment.Create(
                AppointmentId.New(),
                appointment.Subject,
                request.RescheduledStart.Value,
                request.RescheduledEnd.Value,
                appointment.Notes,
                appointment.BillingCustomerId,
                appointment.ProductId,
                appointment.ResourceIds,
                appointment.Id.Value);

            if (newApptResult.IsError)
            {
                return newApptResult.Errors;
            }

            // Added before the old appointment's outcome is recorded, because RecordOutcome needs
            // the new id.
            await repository.AddAsync(newApptResult.Value, cancellationToken);
            newAppointmentId = newApptResult.Value.Id.Value;

            var outcomeResult = appointment.RecordOutcome(request.Outcome, newAppointmentId);
            if (outcomeResult.IsError)
            {
                return outcomeResult.Errors;
            }
        }
        else
        {
            var outcomeResult = appointment.RecordOutcome(request.Outcome);
            if (outcomeResult.IsError)
            {
                return outcomeResult.Errors;
            }
        }

        // One save serves both paths and runs only after the outcome was recorded successfully.
        await repository.UpdateAsync(appointment, cancellationToken);

        // Spostamenti di stato della prenotazione: mirror Google Calendar.
        // Annullato = sparito dal calendario → cancella il mirror; Spostato =
        // il vecchio evento sparisce e il NUOVO va creato.
        switch (request.Outcome)
        {
            // NoShow removes the mirror event; outcomes without a case here send no calendar
            // notification.
            case AppointmentOutcome.NoShow:
                externalSync.NotifyDeleted(appointment.Id.Value);
                break;
            case AppointmentOutcome.Rescheduled:
                externalSync.NotifyDeleted(appointment.Id.Value);
                // Always true on this path, since newAppointmentId was set before the outcome was
                // recorded.
                if (newAppointmentId.HasValue)
                {
                    externalSync.NotifyUpserted(newAppointmentId.Value);
                }

                break;
        }

        // GDPR art. 5.2 — "consulted": audit SOLO se il modulo Customers e' ON
        // e la prenotazione e' collegata a un cliente.
        if (modules.IsEnabled(LorrenixModule.DataPrivacy) && appointment.Subject.LinkedCustomerId is not null)
        {
            // The audit entry points at the original appointment, not the rescheduled copy, and
            // passes no display name or notes; it is written only after the update and
            // notifications.
            var customerId = Lorrenix.Domain.Customers.CustomerId.Parse(appointment.Subject.LinkedCustomerId);
            await audit.RecordAsync(
                AuditActionType.AppointmentOutcomeRecorded,
                customerId,
                customerDisplayName: null,
                relatedEntityId: appointment.Id.Value,
                relatedEntityType: nameof(Appointment),
                notes: null,
                cancellationToken);
        }

        return new RecordOutcomeResultDto(newAppointmentId);
    }
}
