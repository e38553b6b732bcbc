/*
 * Creates a catalog product once the product catalog module gate passes. It loads the requested
 * category, builds the default unit price as Money from amount and currency, and passes every
 * request field to Product.Create with a newly generated ProductId. The first failing step returns
 * its errors and nothing is stored. On success the product is added through the repository and
 * mapped to a ProductDto.
 */
using Microsoft.Extensions.Logging;
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Catalog.Products.Commands.CreateProduct;

internal sealed class CreateProductCommandHandler
    : IRequestHandler<CreateProductCommand, ErrorOr<ProductDto>>
{
    private readonly IProductRepository _repository;
    private readonly ICategoryRepository _categoryRepository;
    private readonly IModuleRegistry _modules;

    public CreateProductCommandHandler(
        IProductRepository repository,
        ICategoryRepository categoryRepository,
        IModuleRegistry modules)
    {
        _repository = repository;
        _categoryRepository = categoryRepository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<ProductDto>> Handle(
        CreateProductCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
        {
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");
        }

        var categoryId = new CategoryId(request.CategoryId);
        // The category must exist before the price or product fields are validated, so a missing
        // category is reported as NotFound even when other fields are also invalid.
        var category = await _categoryRepository.FindByIdAsync(categoryId, cancellationToken);

        if (category is null)
        {
            return Error.NotFound(
                "Category.NotFound",
                $"Categoria con id '{request.CategoryId}' non trovata.");
        }

        var unitPriceResult = Money.Create(request.DefaultUnitPrice, request.Currency);
        if (unitPriceResult.IsError)
        {
            return unitPriceResult.Errors;
        }

        var productResult = Product.Create(
            ProductId.New(),
            categoryId,
            request.Name,
            request.Description,
            request.UnitOfMeasure,
            unitPriceResult.Value,
            request.VatRate,
            request.VatNature,
            request.DefaultDiscountPercent,
            request.InternalCode,
            request.DefaultDurationMinutes);

        if (productResult.IsError)
        {
            return productResult.Errors;
        }

        // AddAsync runs before mapping, and the DTO takes the category name from the category
        // loaded above rather than from the product.
        await _repository.AddAsync(productResult.Value, cancellationToken);
        return CatalogMapper.ToProductDto(productResult.Value, category.Name);
    }
}
