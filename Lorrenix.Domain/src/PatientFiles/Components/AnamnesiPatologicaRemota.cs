namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Remote pathological history (anamnesi patologica remota) — durable medical background factors.
/// </summary>
public sealed record AnamnesiPatologicaRemota(
    IReadOnlyList<SurgicalHistoryItem>? Surgeries = null,
    IReadOnlyList<TraumaHistoryItem>? Traumas = null,
    IReadOnlyList<ChronicCondition>? ChronicConditions = null,
    string? PreviousMedications = null);
