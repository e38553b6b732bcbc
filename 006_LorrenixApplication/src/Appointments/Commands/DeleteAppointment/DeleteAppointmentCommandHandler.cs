using Lorrenix.Domain.Appointments;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.DeleteAppointment;

internal sealed class DeleteAppointmentCommandHandler : IRequestHandler<DeleteAppointmentCommand, ErrorOr<Deleted>>
{
    private readonly IAppointmentRepository _repository;

    public DeleteAppointmentCommandHandler(IAppointmentRepository repository) => _repository = repository;

    /// <summary>
    /// Returns the repository result unchanged; this handler makes no module check and sends no
    /// external sync notification.
    /// </summary>
    public async ValueTask<ErrorOr<Deleted>> Handle(DeleteAppointmentCommand request, CancellationToken cancellationToken)
    {
        var id = new AppointmentId(request.AppointmentId);
        return await _repository.DeleteAsync(id, cancellationToken);
    }
}
