/*
 * Captures the present illness: its progression, instrumental exams, treatments, outcomes, and
 * correlations with meals, breathing and effort.
 */
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record AnamnesiPatologicaProssimaMedica(
    string? Progression = null,
    IReadOnlyList<InstrumentalExam>? Exams = null,
    string? TreatmentsTried = null,
    string? Outcomes = null,
    string? CorrelationWithMeals = null,
    string? CorrelationWithBreathing = null,
    string? CorrelationWithEffort = null);
