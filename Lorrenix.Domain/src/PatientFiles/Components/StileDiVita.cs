/*
 * Lifestyle answers (nutrition, sleep, activity, smoking, alcohol), each defaulting to null when
 * not recorded.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Smoking and Alcohol are nullable bools, so null means not asked, distinct from an explicit
/// false.
/// </summary>
public sealed record StileDiVita(
    string? Nutrition = null,
    string? Hydration = null,
    string? BowelHabits = null,
    string? Diuresis = null,
    string? SleepQuality = null,
    int? SleepHours = null,
    string? SleepPositions = null,
    string? PhysicalActivity = null,
    bool? Smoking = null,
    string? SmokingDetails = null,
    bool? Alcohol = null,
    string? AlcoholDetails = null);
