/*
 * Converts catalog products to stored documents and back. The default price is split into amount
 * and currency. Reading rebuilds the price through Money.Of and the product through
 * Product.Create, so the domain's checks run again and a failure throws instead of returning an
 * error. Archived state is applied afterwards with Archive, as Create takes no such argument.
 */
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class ProductDocumentMapper
{
    internal static ProductDocument ToDocument(Product product)
    {
        return new ProductDocument
        {
            Id                   = product.Id,
            CategoryId           = product.CategoryId.Value.ToString(),
            Name                 = product.Name,
            Description          = product.Description,
            UnitOfMeasure        = product.UnitOfMeasure,
            DefaultUnitPrice     = product.DefaultUnitPrice.Amount,
            Currency             = product.DefaultUnitPrice.Currency,
            VatRate              = product.VatRate,
            VatNature            = product.VatNature,
            DefaultDiscountPercent = product.DefaultDiscountPercent,
            InternalCode         = product.InternalCode,
            IsArchived           = product.IsArchived,
            DefaultDurationMinutes = product.DefaultDurationMinutes,
        };
    }

    internal static Product ToDomain(ProductDocument doc)
    {
        // Guid.Parse throws FormatException if the stored CategoryId is not a valid Guid.
        var categoryId   = new CategoryId(Guid.Parse(doc.CategoryId));
        var defaultPrice = Money.Of(doc.DefaultUnitPrice, doc.Currency);

        var result = Product.Create(
            id:                    doc.Id,
            categoryId:            categoryId,
            name:                  doc.Name,
            description:           doc.Description,
            unitOfMeasure:         doc.UnitOfMeasure,
            defaultUnitPrice:      defaultPrice,
            vatRate:               doc.VatRate,
            vatNature:             doc.VatNature,
            defaultDiscountPercent: doc.DefaultDiscountPercent,
            internalCode:          doc.InternalCode,
            defaultDurationMinutes: doc.DefaultDurationMinutes);

        // Only the first error's description goes into the exception message.
        if (result.IsError)
            throw new InvalidOperationException(
                $"Impossibile ricostruire Product dal documento: {result.FirstError.Description}");

        var product = result.Value;

        // A non-archived document leaves the product exactly as Create returned it; there is no
        // step for the reverse.
        if (doc.IsArchived)
            product.Archive();

        return product;
    }
}
