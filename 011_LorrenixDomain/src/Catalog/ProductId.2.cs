namespace Lorrenix.Domain.Catalog;

public sealed record ProductId(Guid Value)
{
    public static ProductId New() => new(Guid.NewGuid());
    /// <summary>
    /// Guid.Parse throws FormatException for malformed text and ArgumentNullException for null.
    /// </summary>
    public static ProductId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
