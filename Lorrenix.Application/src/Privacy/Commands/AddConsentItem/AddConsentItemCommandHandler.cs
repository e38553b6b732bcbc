/*
 * Loads the consent definition through GetOrCreateAsync, lets the domain add one information item,
 * saves the definition and returns the new item as a DTO.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Repositories;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.AddConsentItem;

/// <summary>
/// Aggiunge una riga di informativa e persiste il consenso.
/// </summary>
internal sealed class AddConsentItemCommandHandler
    : IRequestHandler<AddConsentItemCommand, ErrorOr<ConsentItemDto>>
{
    private readonly IConsentDefinitionRepository _repository;

    public AddConsentItemCommandHandler(IConsentDefinitionRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<ConsentItemDto>> Handle(
        AddConsentItemCommand request,
        CancellationToken cancellationToken)
    {
        var consent = await _repository.GetOrCreateAsync(cancellationToken);

        var add = consent.AddItem(request.Category, request.Title, request.Description, request.IsMandatory);
        // Domain rejections return before anything is saved.
        if (add.IsError)
            return add.Errors;

        var update = await _repository.UpdateAsync(consent, cancellationToken);
        // If saving fails, the item added in memory is not returned, and the save errors are
        // reported instead.
        if (update.IsError)
            return update.Errors;

        return add.Value.ToDto();
    }
}
