/*
 * Converts catalog domain entities into the flat read-model records, unwrapping strongly typed ids
 * into Guids and the price value object into separate amount and currency fields.
 */
using Lorrenix.Domain.Catalog;

namespace Lorrenix.Application.Catalog;

internal static class CatalogMapper
{
    internal static CategoryDto ToCategoryDto(Category category)
        => new(
            category.Id.Value,
            category.Name,
            category.Description,
            category.SortOrder,
            category.IsArchived);

    /// <summary>
    /// The caller supplies the category name, because the product itself holds only the category
    /// id.
    /// </summary>
    internal static ProductDto ToProductDto(Product product, string categoryName)
        => new(
            product.Id.Value,
            product.CategoryId.Value,
            categoryName,
            product.Name,
            product.Description,
            product.UnitOfMeasure,
            product.DefaultUnitPrice.Amount,
            product.DefaultUnitPrice.Currency,
            product.VatRate,
            product.VatNature,
            product.DefaultDiscountPercent,
            product.InternalCode,
            product.DefaultDurationMinutes);
}
