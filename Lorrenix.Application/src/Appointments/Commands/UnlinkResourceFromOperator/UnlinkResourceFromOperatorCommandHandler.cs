/*
 * Detaches an appointment resource from its operator. The handler wraps the Guid in the typed id,
 * loads the resource, calls UnlinkOperator and saves the resource through the same repository.
 */
using ErrorOr;

using Lorrenix.Domain.Appointments;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.UnlinkResourceFromOperator;

internal sealed class UnlinkResourceFromOperatorCommandHandler(
    IAppointmentResourceRepository repository)
    : IRequestHandler<UnlinkResourceFromOperatorCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(
        UnlinkResourceFromOperatorCommand request, CancellationToken cancellationToken)
    {
        AppointmentResourceId resourceId = new(request.ResourceId);

        AppointmentResource? resource = await repository.FindByIdAsync(resourceId, cancellationToken);
        // A missing resource short-circuits with NotFound before any change or save.
        if (resource is null)
            return Error.NotFound("AppointmentResource.NotFound", "Risorsa non trovata.");

        resource.UnlinkOperator();
        await repository.UpdateAsync(resource, cancellationToken);

        return Result.Updated;
    }
}
