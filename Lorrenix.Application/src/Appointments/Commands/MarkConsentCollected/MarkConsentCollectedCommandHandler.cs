/*
 * Loads an appointment by id, marks its consent as collected through the domain method and saves
 * it; a missing appointment yields NotFound.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.MarkConsentCollected;

internal sealed class MarkConsentCollectedCommandHandler(IAppointmentRepository repository)
    : IRequestHandler<MarkConsentCollectedCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(MarkConsentCollectedCommand request, CancellationToken cancellationToken)
    {
        var id = new AppointmentId(request.AppointmentId);
        var appointment = await repository.FindByIdAsync(id, cancellationToken);
        if (appointment is null)
        {
            return Error.NotFound("Appointment.NotFound", "Appuntamento non trovato.");
        }

        // No result of MarkConsentCollected is checked, so the update runs whenever the
        // appointment exists.
        appointment.MarkConsentCollected();
        await repository.UpdateAsync(appointment, cancellationToken);
        return Result.Updated;
    }
}
