/*
 * Restores an appointment resource by id. The handler wraps the Guid in the typed id, loads the
 * resource, calls its Restore method and saves it through the same repository.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource;

internal sealed class RestoreAppointmentResourceCommandHandler(
    IAppointmentResourceRepository repository)
    : IRequestHandler<RestoreAppointmentResourceCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(
        RestoreAppointmentResourceCommand request, CancellationToken cancellationToken)
    {
        AppointmentResourceId resourceId = new(request.ResourceId);

        AppointmentResource? resource = await repository.FindByIdAsync(resourceId, cancellationToken);
        // A missing resource ends the request with a NotFound error before anything is changed or
        // saved.
        if (resource is null)
            return Error.NotFound("AppointmentResource.NotFound", "Risorsa non trovata.");

        resource.Restore();
        await repository.UpdateAsync(resource, cancellationToken);

        return Result.Updated;
    }
}
