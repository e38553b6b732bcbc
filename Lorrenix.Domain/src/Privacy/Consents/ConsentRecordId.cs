namespace Lorrenix.Domain.Privacy.Consents;

/// <summary>
/// Strongly-typed ID for a <see cref="Consents.ConsentRecord"/> entity.
/// </summary>
public sealed record ConsentRecordId(Guid Value)
{
    public static ConsentRecordId New() => new(Guid.NewGuid());
    /// <summary>
    /// Guid.Parse throws FormatException when the text is not a GUID.
    /// </summary>
    public static ConsentRecordId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}
