namespace Lorrenix.Domain.Privacy.Consents;

/// <summary>
/// Strongly-typed ID for a consent definition.
/// </summary>
public sealed record ConsentDefinitionId(Guid Value)
{
    /// <summary>
    /// Guid.Parse throws FormatException when the text is not a GUID.
    /// </summary>
    public static ConsentDefinitionId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();

    public static readonly ConsentDefinitionId Singleton = new(Guid.Empty);
}
