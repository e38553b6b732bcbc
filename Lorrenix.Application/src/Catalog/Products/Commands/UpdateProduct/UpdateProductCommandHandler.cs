/*
 * Applies an UpdateProductCommand to an existing product once the product catalog module gate
 * passes. It loads the product, then the target category, builds the unit price as Money, and
 * hands all fields to the entity's Update method. These steps run in that fixed order and stop at
 * the first failure, so a request naming both a missing product and a missing category reports
 * only Product.NotFound. UpdateAsync is called only when Update succeeds, and the handler then
 * returns Updated.
 */
using Microsoft.Extensions.Logging;
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Catalog.Products.Commands.UpdateProduct;

internal sealed class UpdateProductCommandHandler
    : IRequestHandler<UpdateProductCommand, ErrorOr<Updated>>
{
    private readonly IProductRepository _repository;
    private readonly ICategoryRepository _categoryRepository;
    private readonly IModuleRegistry _modules;

    public UpdateProductCommandHandler(
        IProductRepository repository,
        ICategoryRepository categoryRepository,
        IModuleRegistry modules)
    {
        _repository = repository;
        _categoryRepository = categoryRepository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdateProductCommand request,
        CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.ProductCatalog))
        {
            return Error.Forbidden(
                "Catalog.ModuleDisabled",
                "Modulo catalogo prodotti non attivo.");
        }

        var product = await _repository.FindByIdAsync(
            new ProductId(request.Id),
            cancellationToken);

        if (product is null)
        {
            return Error.NotFound(
                "Product.NotFound",
                $"Prodotto con id '{request.Id}' non trovato.");
        }

        // The category is checked on every update, not only when it changes, so a product whose
        // current category no longer exists cannot be updated without choosing another one.
        var categoryId = new CategoryId(request.CategoryId);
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

        var updateResult = product.Update(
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

        if (updateResult.IsError)
        {
            return updateResult.Errors;
        }

        // The product is persisted only after the entity has accepted every field.
        await _repository.UpdateAsync(product, cancellationToken);
        return Result.Updated;
    }
}
