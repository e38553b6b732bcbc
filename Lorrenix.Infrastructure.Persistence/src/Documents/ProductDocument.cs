/*
 * Stored shape of a catalog product: price, currency, VAT, optional discount and duration,
 * internal code, an archive flag and an optional vector. EntityTextBuilder reads the name,
 * description, code, price, currency and duration to build the text behind Embedding.
 */
using Lorrenix.Domain.Catalog;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of a catalog product; CategoryId holds the category Guid as text.
/// </summary>
public class ProductDocument
{
    public ProductId Id { get; set; } = null!;
    /// <summary>
    /// Text rather than a Guid, so converting it back is done outside this type.
    /// </summary>
    public string? CategoryId { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? UnitOfMeasure { get; set; }
    public decimal DefaultUnitPrice { get; set; }
    public string? Currency { get; set; }
    public decimal VatRate { get; set; }
    public string? VatNature { get; set; }
    public decimal? DefaultDiscountPercent { get; set; }
    public string? InternalCode { get; set; }
    public bool IsArchived { get; set; }
    /// <summary>
    /// Nullable; EntityTextBuilder writes a "Durata" line only when it has a value.
    /// </summary>
    public int? DefaultDurationMinutes { get; set; }
    public float[]? Embedding { get; set; }
}
