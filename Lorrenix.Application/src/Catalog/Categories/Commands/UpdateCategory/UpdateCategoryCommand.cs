/*
 * Changes an existing category's name, description and sort order. It applies the same module
 * check and not-found handling as the other category commands. The entity's Update method
 * validates the new values, and the category is persisted only if Update reports no errors.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;


namespace Lorrenix.Application.Catalog.Categories.Commands.UpdateCategory;

/// <summary>
/// All three editable fields are required on every call. A null Description is passed to Update
/// exactly as given.
/// </summary>
public sealed record UpdateCategoryCommand(
    Guid Id,
    string Name,
    string? Description,
    int SortOrder) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateCategoryCommandHandler : IRequestHandler<UpdateCategoryCommand, ErrorOr<Updated>>
{
    private readonly ICategoryRepository _repository;
    private readonly IModuleRegistry _modules;

    public UpdateCategoryCommandHandler(ICategoryRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(UpdateCategoryCommand request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");

        var category = await _repository.FindByIdAsync(new CategoryId(request.Id), cancellationToken);

        if (category is null)
            return Error.NotFound(
                "Category.NotFound",
                $"Categoria con id '{request.Id}' non trovata.");

        // Update takes all three values in one call. If it returns errors, they go back to the
        // caller and the repository is left untouched.
        var updateResult = category.Update(request.Name, request.Description, request.SortOrder);

        if (updateResult.IsError)
            return updateResult.Errors;

        await _repository.UpdateAsync(category, cancellationToken);

        return Result.Updated;
    }
}
