namespace Lorrenix.Domain.Catalog;

/// <summary>
/// Identificativo univoco di un prodotto o servizio del catalogo.
/// </summary>
public sealed record ProductId(Guid Value)
{
    /// <summary>
    /// Guid ids, unlike Company's Ulid, carry no creation order.
    /// </summary>
    public static ProductId New() => new(Guid.NewGuid());
    /// <summary>
    /// Guid.Parse throws FormatException for malformed text and ArgumentNullException for null.
    /// </summary>
    public static ProductId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
