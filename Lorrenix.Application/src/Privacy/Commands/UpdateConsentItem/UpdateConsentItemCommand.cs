/*
 * Edits one consent item's category, title, description, mandatory flag and display order inside
 * the consent definition, then saves the whole definition. The definition is loaded or created
 * first, the change goes through the definition's own UpdateItem method, and the save happens only
 * if that method reports success.
 */
using ErrorOr;

using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;

using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.UpdateConsentItem;

public sealed record UpdateConsentItemCommand(
    Guid ItemId,
    ConsentTreatmentCategory Category,
    string Title,
    string Description,
    bool IsMandatory,
    int DisplayOrder)
    : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateConsentItemCommandHandler : IRequestHandler<UpdateConsentItemCommand, ErrorOr<Updated>>
{
    private readonly IConsentDefinitionRepository _repository;

    public UpdateConsentItemCommandHandler(IConsentDefinitionRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(UpdateConsentItemCommand request, CancellationToken cancellationToken)
    {
        ConsentDefinition definition = await _repository.GetOrCreateAsync(cancellationToken);

        // Finding and validating the item are delegated to UpdateItem, and the handler only passes
        // on its errors.
        ErrorOr<Updated> updated = definition.UpdateItem(
            new ConsentItemId(request.ItemId),
            request.Category,
            request.Title,
            request.Description,
            request.IsMandatory,
            request.DisplayOrder);

        // On error the handler returns before saving, so the stored definition is left untouched.
        if (updated.IsError)
        {
            return updated.Errors;
        }

        // The outcome of the repository update becomes the command's result.
        return await _repository.UpdateAsync(definition, cancellationToken);
    }
}
