namespace Lorrenix.Domain.Catalog;

/// <summary>
/// Identificativo univoco di una categoria del catalogo.
/// </summary>
public sealed record CategoryId(Guid Value)
{
    public static CategoryId New() => new(Guid.NewGuid());
    /// <summary>
    /// Guid.Parse throws FormatException on malformed text instead of returning an error.
    /// </summary>
    public static CategoryId Parse(string value) => new(Guid.Parse(value));
    public override string ToString() => Value.ToString();
}
