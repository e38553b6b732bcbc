/*
 * Archives a catalog category in three steps. It returns Forbidden while the product catalog
 * module is disabled and NotFound for an unknown id. Otherwise the entity's own Archive method
 * decides whether archiving is allowed, and the change is saved only when it succeeds.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;


namespace Lorrenix.Application.Catalog.Categories.Commands.ArchiveCategory;

public sealed record ArchiveCategoryCommand(Guid Id) : IRequest<ErrorOr<Updated>>;

internal sealed class ArchiveCategoryCommandHandler : IRequestHandler<ArchiveCategoryCommand, ErrorOr<Updated>>
{
    private readonly ICategoryRepository _repository;
    private readonly IModuleRegistry _modules;

    public ArchiveCategoryCommandHandler(ICategoryRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(ArchiveCategoryCommand request, CancellationToken cancellationToken)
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

        // Archive reports failure as errors instead of throwing. Those errors are passed back
        // unchanged, and UpdateAsync is skipped.
        var archiveResult = category.Archive();

        if (archiveResult.IsError)
            return archiveResult.Errors;

        // This is reached only after the domain change succeeded, so a rejected archive never
        // reaches storage.
        await _repository.UpdateAsync(category, cancellationToken);

        return Result.Updated;
    }
}
