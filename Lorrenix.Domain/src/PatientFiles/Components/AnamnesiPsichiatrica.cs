namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Anamnesi orientata ai disturbi psichiatrici, esprime lo spettro di "ciò
/// che il paziente assume/non assume": farmaci + OTC, droghe
/// (cannabis/alcol/sostanze), consulenze psichiatriche pregresse,
/// condizioni fisiche che impattano lo stato mentale, percorsi psicologici
/// pregressi. Componente proprietaria di <see cref="FileKind.Psichiatrico"/>.
/// </summary>
public sealed record AnamnesiPsichiatrica(
    string? PhysicalConditionsImpacting = null,
    string? PreviousPsychologicalPaths = null,
    string? PsychiatricConsults = null,
    IReadOnlyList<MedicationItem>? Psychopharmaceuticals = null,
    string? SubstanceUse = null);
