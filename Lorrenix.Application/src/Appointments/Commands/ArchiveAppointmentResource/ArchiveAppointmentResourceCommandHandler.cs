/*
 * Archives an appointment resource. It loads the resource by id and returns a NotFound error if it
 * is missing. Otherwise it calls Archive, persists the resource with UpdateAsync and returns
 * Updated.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource;

internal sealed class ArchiveAppointmentResourceCommandHandler : IRequestHandler<ArchiveAppointmentResourceCommand, ErrorOr<Updated>>
{
    private readonly IAppointmentResourceRepository _repository;

    public ArchiveAppointmentResourceCommandHandler(IAppointmentResourceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        ArchiveAppointmentResourceCommand request,
        CancellationToken cancellationToken)
    {
        // Wraps the command's raw id in the domain's typed id before lookup.
        var id = new AppointmentResourceId(request.ResourceId);
        var resource = await _repository.FindByIdAsync(id, cancellationToken);

        if (resource is null)
            return Error.NotFound("AppointmentResource.NotFound", "Risorsa non trovata.");

        resource.Archive();
        await _repository.UpdateAsync(resource, cancellationToken);

        return Result.Updated;
    }
}
