/*
 * Runs a text search over products after the same catalog-module check, then maps each match to a
 * DTO whose category name comes from a lookup built from all active categories.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Application.Catalog.Products.Queries.SearchProducts;

public sealed record SearchProductsQuery(string Query)
    : IRequest<ErrorOr<IReadOnlyList<ProductDto>>>;

internal sealed class SearchProductsQueryHandler(IProductRepository repository, ICategoryRepository categoryRepository, IModuleRegistry modules)
    : IRequestHandler<SearchProductsQuery, ErrorOr<IReadOnlyList<ProductDto>>>
{

    public async ValueTask<ErrorOr<IReadOnlyList<ProductDto>>> Handle(SearchProductsQuery request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(LorrenixModule.ProductCatalog))
            return Error.Forbidden("Catalog.ModuleDisabled", "Modulo catalogo prodotti non attivo.");

        var products   = await repository.SearchAsync(request.Query, cancellationToken);
        var categories = await categoryRepository.GetAllActiveAsync(cancellationToken);
        // The map is keyed by category id so each product's name lookup is a single dictionary
        // hit; ToDictionary throws if two active categories share an id.
        var categoryMap = categories.ToDictionary(c => c.Id, c => c.Name);

        // A product whose category is not among the active ones still appears, with an empty
        // category name.
        return products.Select(p => CatalogMapper.ToProductDto(p, categoryMap.TryGetValue(p.CategoryId, out var name) ? name : string.Empty)).ToList();
    }
}
