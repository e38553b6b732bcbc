namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Proximate pathological history (anamnesi patologica prossima) — symptom evolution, diagnostics and treatments.
/// </summary>
public sealed record AnamnesiPatologicaProssima(
    string? Progression = null,
    IReadOnlyList<InstrumentalExam>? Exams = null,
    string? TreatmentsTried = null,
    string? Outcomes = null);
