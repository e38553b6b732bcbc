/*
 * Turns one consent item on or off inside the consent definition: the definition is loaded or
 * created, the matching domain method applies the change, and the definition is saved only when
 * that change succeeds.
 */
using ErrorOr;

using Lorrenix.Domain.Privacy.Consents;

using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.SetConsentItemActive;

public sealed record SetConsentItemActiveCommand(Guid ItemId, bool IsActive)
    : IRequest<ErrorOr<Updated>>;

internal sealed class SetConsentItemActiveCommandHandler : IRequestHandler<SetConsentItemActiveCommand, ErrorOr<Updated>>
{
    private readonly IConsentDefinitionRepository _repository;

    public SetConsentItemActiveCommandHandler(IConsentDefinitionRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(SetConsentItemActiveCommand request, CancellationToken cancellationToken)
    {
        ConsentDefinition definition = await _repository.GetOrCreateAsync(cancellationToken);
        ConsentItemId itemId = new(request.ItemId);

        // True calls ReactivateItem and false calls DeactivateItem; checking the item id is left
        // to those domain methods.
        ErrorOr<Updated> result = request.IsActive
            ? definition.ReactivateItem(itemId)
            : definition.DeactivateItem(itemId);

        if (result.IsError)
        {
            return result.Errors;
        }

        // The repository's update result is returned directly as the command's response.
        return await _repository.UpdateAsync(definition, cancellationToken);
    }
}
