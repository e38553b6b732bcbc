using Lorrenix.Domain.Appointments;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.DeleteAppointment;

internal sealed class DeleteAppointmentCommandHandler : IRequestHandler<DeleteAppointmentCommand, ErrorOr<Deleted>>
{
    private readonly IAppointmentRepository _repository;
    private readonly IAppointmentExternalSyncNotifier _externalSync;

    public DeleteAppointmentCommandHandler(IAppointmentRepository repository, IAppointmentExternalSyncNotifier externalSync) =>
        (_repository, _externalSync) = (repository, externalSync);

    /// <summary>
    /// Returns the repository result unchanged; this handler makes no module check. Only a
    /// successful delete sends the external sync notice, which removes the calendar copy.
    /// </summary>
    public async ValueTask<ErrorOr<Deleted>> Handle(DeleteAppointmentCommand request, CancellationToken cancellationToken)
    {
        var id = new AppointmentId(request.AppointmentId);
        var result = await _repository.DeleteAsync(id, cancellationToken);
        if (!result.IsError)
            _externalSync.NotifyDeleted(request.AppointmentId);
        return result;
    }
}
