/*
 * Typed ULID identifier for update records; an invalid Parse input fails inside Ulid.Parse itself.
 */
namespace Lorrenix.Domain.PatientFiles;

public sealed record ComponentUpdateRecordId(Ulid Value)
{
    public static ComponentUpdateRecordId New() => new(Ulid.NewUlid());

    public static ComponentUpdateRecordId Parse(string value) => new(Ulid.Parse(value));

    public override string ToString() => Value.ToString();
}
