/*
 * Flips an appointment's regularized flag by loading the appointment by its typed id, calling
 * ToggleRegularized and saving it. Because the handler toggles rather than sets, sending the same
 * command twice returns the flag to its starting value.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;

internal sealed class ToggleAppointmentRegularizedCommandHandler(
    IAppointmentRepository repository) : IRequestHandler<ToggleAppointmentRegularizedCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(
        ToggleAppointmentRegularizedCommand request, CancellationToken cancellationToken)
    {
        AppointmentId appointmentId = new(request.AppointmentId);

        Appointment? appointment = await repository.FindByIdAsync(appointmentId, cancellationToken);
        // An unknown id returns NotFound, and nothing is saved.
        if (appointment is null)
            return Error.NotFound("Appointment.NotFound", "Appuntamento non trovato.");

        appointment.ToggleRegularized();
        await repository.UpdateAsync(appointment, cancellationToken);

        return Result.Updated;
    }
}
