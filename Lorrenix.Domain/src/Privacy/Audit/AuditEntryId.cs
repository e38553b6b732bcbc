namespace Lorrenix.Domain.Privacy.Audit;

/// <summary>
/// Strongly-typed ID for an <see cref="AuditEntry"/> entity.
/// </summary>
public sealed record AuditEntryId(Guid Value)
{
    public static AuditEntryId New() => new(Guid.NewGuid());
    /// <summary>
    /// Throws FormatException when the text is not a GUID.
    /// </summary>
    public static AuditEntryId Parse(string value) => new(Guid.Parse(value));

    public override string ToString() => Value.ToString();
}
