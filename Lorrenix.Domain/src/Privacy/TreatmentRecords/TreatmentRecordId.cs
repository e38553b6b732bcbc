namespace Lorrenix.Domain.Privacy.TreatmentRecords;

/// <summary>
/// Identifier of a <see cref="TreatmentRecord"/>, wrapping a raw <see cref="Guid"/>.
/// </summary>
public sealed record TreatmentRecordId(Guid Value)
{
    public static TreatmentRecordId New() => new(Guid.NewGuid());

    /// <summary>
    /// Guid.Parse throws FormatException on text that is not a GUID.
    /// </summary>
    public static TreatmentRecordId Parse(string value) => new(Guid.Parse(value));

    /// <summary>
    /// Guid's default format, which Parse reads back.
    /// </summary>
    public override string ToString() => Value.ToString();
}
