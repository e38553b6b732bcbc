namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// A drug or supplement taken by the patient, with dose and posology as free text.
/// </summary>
public sealed record MedicationItem(
    string Drug,
    string? Dosage = null,
    string? Posology = null,
    bool IsSupplement = false);
