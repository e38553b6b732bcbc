/*
 * Links an appointment resource to an operator after a chain of guards. Both the Appointments and
 * Operators modules must be enabled, the current operator must exist and be an admin, and both the
 * resource and the operator must be found. Each failed guard returns a single error and stops
 * before any write. The domain method LinkToOperator then decides whether the link itself is
 * allowed, and the resource is saved only when it succeeds.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.LinkResourceToOperator;

// Solo admin. Serve un OperatorId di un operatore esistente.
internal sealed class LinkResourceToOperatorCommandHandler(
    IAppointmentResourceRepository resourceRepository,
    IOperatorRepository operatorRepository,
    ICurrentOperatorContext operatorContext,
    IModuleRegistry modules)
    : IRequestHandler<LinkResourceToOperatorCommand, ErrorOr<Updated>>
{
    public async ValueTask<ErrorOr<Updated>> Handle(LinkResourceToOperatorCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(LorrenixModule.Appointments))
        {
            return Error.Forbidden("Appointments.ModuleDisabled", "Modulo Appuntamenti non attivo.");
        }

        // Checked after the Appointments module, so a disabled Appointments module is the error
        // reported first.
        if (!modules.IsEnabled(LorrenixModule.Operators))
        {
            return Error.Forbidden("Appointments.OperatorsRequired", "Il modulo Operatori è necessario per collegare risorse agli operatori.");
        }

        var current = operatorContext.Current;
        if (current is null || !current.IsAdmin)
        {
            return Error.Forbidden("Appointments.AdminRequired", "Solo un amministratore può collegare risorse agli operatori.");
        }

        var resource = await resourceRepository.FindByIdAsync(new AppointmentResourceId(request.ResourceId), cancellationToken);
        if (resource is null)
        {
            return Error.NotFound("AppointmentResource.NotFound", "Risorsa non trovata.");
        }

        var operatorResult = await operatorRepository.GetByIdAsync(new OperatorId(request.OperatorId), cancellationToken);
        // Any error from the operator lookup, of whatever kind, becomes NotFound; the loaded
        // operator is not used, and the call only proves it exists.
        if (operatorResult.IsError)
        {
            return Error.NotFound("Operator.NotFound", "Operatore non trovato.");
        }

        var linkResult = resource.LinkToOperator(request.OperatorId);
        if (linkResult.IsError)
        {
            // The domain result is returned as is, and the resource is not updated.
            return linkResult;
        }

        await resourceRepository.UpdateAsync(resource, cancellationToken);
        return Result.Updated;
    }
}
