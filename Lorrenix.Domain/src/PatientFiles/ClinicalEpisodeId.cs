/*
 * Typed ULID identifier for clinical episodes; Parse throws a FormatException with the offending
 * text when the input is not a valid ULID.
 */
namespace Lorrenix.Domain.PatientFiles;

public sealed record ClinicalEpisodeId(Ulid Value)
{
    public static ClinicalEpisodeId New() => new(Ulid.NewUlid());

    public static ClinicalEpisodeId Parse(string value) =>
        Ulid.TryParse(value, out var ulid) ? new(ulid) : throw new FormatException($"Identificativo episodio non valido: '{value}'.");

    public override string ToString() => Value.ToString();
}
