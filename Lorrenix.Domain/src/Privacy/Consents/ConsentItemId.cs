namespace Lorrenix.Domain.Privacy.Consents;

/// <summary>
/// Strongly-typed ID for a <see cref="Consents.ConsentItem"/> entity.
/// </summary>
public sealed record ConsentItemId(Guid Value)
{
    public static ConsentItemId New() => new(Guid.NewGuid());
    /// <summary>
    /// Guid.Parse throws FormatException on malformed text. ToString produces text it accepts.
    /// </summary>
    public static ConsentItemId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}
