namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Profilo psicologico soft del paziente, costruito progressivamente dalla
/// raccolta dei dati del <see cref="PatientFile"/>. Tutti i campi opzionali:
/// il domain non tiene lock su ciò che si sa prima. Trasversale ai tipi
/// <see cref="FileKind.Psicologico"/> e <see cref="FileKind.Psichiatrico"/>.
/// </summary>
public sealed record ProfiloPersonalita(
    IReadOnlyList<string>? Traits = null,
    IReadOnlyList<string>? CopingMechanisms = null,
    string? StrengthsAndInterests = null);
