namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Medical-only extension of remote pathological history. Captures childhood infections,
/// past hospitalizations and blood transfusions in addition to the physio-side surgeries /
/// traumas / chronic conditions / medications.
/// </summary>
public sealed record AnamnesiPatologicaRemotaMedica(
    IReadOnlyList<SurgicalHistoryItem>? Surgeries = null,
    IReadOnlyList<TraumaHistoryItem>? Traumas = null,
    IReadOnlyList<ChronicCondition>? ChronicConditions = null,
    string? PreviousMedications = null,
    string? ChildhoodInfections = null,
    IReadOnlyList<string>? Hospitalizations = null,
    IReadOnlyList<string>? Transfusions = null);
