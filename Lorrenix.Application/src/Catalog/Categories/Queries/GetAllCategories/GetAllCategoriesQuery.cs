/*
 * Lists categories as DTOs through the repository's GetAllActiveAsync call. It returns Forbidden
 * while the product catalog module is disabled.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;


namespace Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories;


public sealed record GetAllCategoriesQuery : IRequest<ErrorOr<IReadOnlyList<CategoryDto>>>;

internal sealed class GetAllCategoriesQueryHandler : IRequestHandler<GetAllCategoriesQuery, ErrorOr<IReadOnlyList<CategoryDto>>>
{
    private readonly ICategoryRepository _repository;
    private readonly IModuleRegistry _modules;

    public GetAllCategoriesQueryHandler(ICategoryRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<CategoryDto>>> Handle(GetAllCategoriesQuery request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");

        // An empty result is not an error; the caller receives an empty list.
        var categories = await _repository.GetAllActiveAsync(cancellationToken);

        // The categories are mapped in the order the repository returns them. ToList builds the
        // list right away, so the caller gets a finished collection rather than a deferred query.
        return categories.Select(CatalogMapper.ToCategoryDto).ToList();
    }
}
