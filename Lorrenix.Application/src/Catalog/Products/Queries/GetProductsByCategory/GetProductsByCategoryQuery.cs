/*
 * Returns the products of one category as DTOs, after checking that the product catalog module is
 * enabled and that the category exists. Failures come back as ErrorOr values rather than
 * exceptions: Forbidden when the module is off, NotFound when no category has the given id.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;

public sealed record GetProductsByCategoryQuery(Guid CategoryId)
    : IRequest<ErrorOr<IReadOnlyList<ProductDto>>>;

internal sealed class GetProductsByCategoryQueryHandler(IProductRepository repository, ICategoryRepository categoryRepository, IModuleRegistry modules)
    : IRequestHandler<GetProductsByCategoryQuery, ErrorOr<IReadOnlyList<ProductDto>>>
{

    public async ValueTask<ErrorOr<IReadOnlyList<ProductDto>>> Handle(GetProductsByCategoryQuery request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(LorrenixModule.ProductCatalog))
            return Error.Forbidden("Catalog.ModuleDisabled", "Modulo catalogo prodotti non attivo.");

        var categoryId = new CategoryId(request.CategoryId);
        // The category is loaded before the products so that an unknown id gives NotFound instead
        // of an empty list, and so that its name can be copied onto every DTO.
        var category   = await categoryRepository.FindByIdAsync(categoryId, cancellationToken);
        if (category is null)
            return Error.NotFound("Category.NotFound", $"Categoria con id '{request.CategoryId}' non trovata.");

        var products = await repository.GetByCategoryAsync(categoryId, cancellationToken);
        return products.Select(p => CatalogMapper.ToProductDto(p, category.Name)).ToList();
    }
}
