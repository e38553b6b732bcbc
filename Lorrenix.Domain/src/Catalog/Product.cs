/*
 * Catalog product or service entity whose Create and Update run the same four checks in the same
 * order: non-blank name, non-blank description, a VAT rate from 0 to 100, and a VAT nature
 * whenever the rate is exactly 0. Both return the first failure, then trim the text fields and
 * turn blank optional strings into null. The two methods must therefore be kept in step when a
 * rule changes. Archive sets a flag that nothing here clears, and it rejects a repeat call with a
 * conflict.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Catalog;

/// <summary>
/// Prodotto o servizio del catalogo.
/// </summary>
public sealed class Product : Entity<ProductId>
{
    public string Name { get; private set; } = string.Empty;
    public string Description { get; private set; } = string.Empty;

    private Product(ProductId id) : base(id) { }

    public CategoryId? CategoryId { get; private set; }
    public string? UnitOfMeasure { get; private set; }

    /// <summary>Default unit price.</summary>
    public Money? DefaultUnitPrice { get; private set; }
    /// <summary>
    /// Percentage value that Create and Update require to lie between 0 and 100 inclusive.
    /// </summary>
    public decimal VatRate { get; private set; }
    public string? VatNature { get; private set; }
    public decimal? DefaultDiscountPercent { get; private set; }
    public string? InternalCode { get; private set; }
    public bool IsArchived { get; private set; }

    /// <summary>Default duration in minutes for this product; null when not set.</summary>
    public int? DefaultDurationMinutes { get; private set; }

    public static ErrorOr<Product> Create(
        ProductId id,
        CategoryId? categoryId,
        string name,
        string description,
        string? unitOfMeasure,
        Money? defaultUnitPrice,
        decimal vatRate,
        string? vatNature,
        decimal? defaultDiscountPercent,
        string? internalCode,
        int? defaultDurationMinutes = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("Product.Name", "Il nome del prodotto non può essere vuoto.");
        if (string.IsNullOrWhiteSpace(description))
            return Error.Validation("Product.Description", "La descrizione del prodotto non può essere vuota.");
        // The range is inclusive: 0 and 100 pass, while -0.5 or 100.01 return a validation error
        // before the nature check runs.
        if (vatRate < 0 || vatRate > 100)
            return Error.Validation("Product.VatRate", "L'aliquota IVA deve essere compresa tra 0 e 100.");
        // Only a rate of exactly 0 needs a nature; a rate of 22 with a blank nature passes, and a
        // given nature is still stored for a non-zero rate.
        if (vatRate == 0 && string.IsNullOrWhiteSpace(vatNature))
            return Error.Validation("Product.VatNature", "La Natura IVA è obbligatoria quando l'aliquota è 0%.");

        // Unlike Category, blank optional text (unit of measure, VAT nature, internal code)
        // becomes null rather than an empty string; price, discount and duration are stored as
        // passed.
        return new Product(id)
        {
            CategoryId = categoryId,
            Name = name.Trim(),
            Description = description.Trim(),
            UnitOfMeasure = string.IsNullOrWhiteSpace(unitOfMeasure) ? null : unitOfMeasure.Trim(),
            DefaultUnitPrice = defaultUnitPrice,
            VatRate = vatRate,
            VatNature = string.IsNullOrWhiteSpace(vatNature) ? null : vatNature.Trim(),
            DefaultDiscountPercent = defaultDiscountPercent,
            InternalCode = string.IsNullOrWhiteSpace(internalCode) ? null : internalCode.Trim(),
            DefaultDurationMinutes = defaultDurationMinutes,
        };
    }

    public ErrorOr<Updated> Update(
        CategoryId? categoryId,
        string name,
        string description,
        string? unitOfMeasure,
        Money? defaultUnitPrice,
        decimal vatRate,
        string? vatNature,
        decimal? defaultDiscountPercent,
        string? internalCode,
        int? defaultDurationMinutes = null)
    {
        // Every check runs before any property is assigned, so a failed Update leaves the product
        // exactly as it was.
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("Product.Name", "Il nome del prodotto non può essere vuoto.");
        if (string.IsNullOrWhiteSpace(description))
            return Error.Validation("Product.Description", "La descrizione del prodotto non può essere vuota.");
        if (vatRate < 0 || vatRate > 100)
            return Error.Validation("Product.VatRate", "L'aliquota IVA deve essere compresa tra 0 e 100.");
        if (vatRate == 0 && string.IsNullOrWhiteSpace(vatNature))
            return Error.Validation("Product.VatNature", "La Natura IVA è obbligatoria quando l'aliquota è 0%.");

        CategoryId = categoryId;
        Name = name.Trim();
        Description = description.Trim();
        UnitOfMeasure = string.IsNullOrWhiteSpace(unitOfMeasure) ? null : unitOfMeasure.Trim();
        DefaultUnitPrice = defaultUnitPrice;
        VatRate = vatRate;
        VatNature = string.IsNullOrWhiteSpace(vatNature) ? null : vatNature.Trim();
        DefaultDiscountPercent = defaultDiscountPercent;
        InternalCode = string.IsNullOrWhiteSpace(internalCode) ? null : internalCode.Trim();
        DefaultDurationMinutes = defaultDurationMinutes;
        return Result.Updated;
    }

    public ErrorOr<Updated> Archive()
    {
        if (IsArchived)
            return Error.Conflict("Product.AlreadyArchived", "Il prodotto è già archiviato.");
        IsArchived = true;
        return Result.Updated;
    }
}
