/*
 * Typed ULID identifier for clinical profiles; Parse throws a FormatException with the offending
 * text when the input is not valid.
 */
namespace Lorrenix.Domain.PatientFiles;

public sealed record PatientClinicalProfileId(Ulid Value)
{
    public static PatientClinicalProfileId New() => new(Ulid.NewUlid());

    public static PatientClinicalProfileId Parse(string value) =>
        Ulid.TryParse(value, out var ulid) ? new(ulid) : throw new FormatException($"Identificativo cartella non valido: '{value}'.");

    public override string ToString() => Value.ToString();
}
