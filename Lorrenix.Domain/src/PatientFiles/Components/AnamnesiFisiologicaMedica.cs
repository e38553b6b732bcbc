/*
 * Records physiological history, mostly as free text; only the smoking fields are numeric.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Every parameter defaults to null, so callers set only what is known.
/// </summary>
public sealed record AnamnesiFisiologicaMedica(
    string? PerinatalData = null,
    string? Diet = null,
    string? WeightChanges = null,
    string? PhysicalActivity = null,
    string? SleepWakeRhythm = null,
    int? CigarettesPerDay = null,
    decimal? PackYears = null,
    string? AlcoholQuantity = null,
    string? DrugUse = null,
    string? BowelDiuresisHabits = null,
    string? GynecologicalAndrologicalHistory = null);
