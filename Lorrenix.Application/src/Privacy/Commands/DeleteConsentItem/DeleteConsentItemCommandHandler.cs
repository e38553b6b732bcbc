using ErrorOr;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.DeleteConsentItem;

/// <summary>
/// Elimina definitivamente una voce di consenso dalla scheda di informativa vigente.
/// Le registrazioni (<see cref="Domain.Privacy.Consents.ConsentRecord"/>) che la
/// citavano mantengono la propria istantanea e non ne risentono.
/// </summary>
internal sealed class DeleteConsentItemCommandHandler(IConsentDefinitionRepository repository)
    : IRequestHandler<DeleteConsentItemCommand, ErrorOr<Deleted>>
{
    public async ValueTask<ErrorOr<Deleted>> Handle(DeleteConsentItemCommand request, CancellationToken cancellationToken)
    {
        // GetOrCreateAsync means a missing definition is created rather than reported; an item
        // absent from it is left to RemoveItem to reject.
        var definition = await repository.GetOrCreateAsync(cancellationToken);

        var removeResult = definition.RemoveItem(new ConsentItemId(request.ItemId));
        if (removeResult.IsError) return removeResult.Errors;

        // The whole definition is saved back; the removal is not persisted unless this update
        // succeeds.
        var updated = await repository.UpdateAsync(definition, cancellationToken);
        if (updated.IsError) return updated.Errors;

        return Result.Deleted;
    }
}
