namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// The flags default to false, so an unanswered symptom reads the same as an absent one.
/// </summary>
public sealed record SintomiAssociati(
    bool Paresthesias = false,
    bool Nausea = false,
    bool Vertigo = false,
    string? OtherSymptoms = null,
    string? ClinicalNotes = null);
