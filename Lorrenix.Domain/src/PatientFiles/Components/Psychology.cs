/*
 * Three value-equal immutable records group free-text notes on a consultation reason, the
 * problem's history and impact, and personal and family background; each field is an optional
 * string defaulting to null.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record MotivoConsultazionePsicologica(
    string? PresentedProblem = null,
    string? Expectations = null,
    string? TriggerEvent = null);

public sealed record StoriaProblemaPsicologico(
    string? Onset = null,
    string? FrequencyIntensityDuration = null,
    string? WorkSchoolImpact = null,
    string? SocialImpact = null,
    string? AffectiveImpact = null,
    string? FamilyImpact = null,
    string? PreviousAttempts = null);

public sealed record StoriaPersonaleSviluppo(
    string? ChildhoodAdolescence = null,
    string? Education = null,
    string? Career = null,
    string? AffectiveLife = null,
    string? FamilyOfOrigin = null,
    string? CurrentFamily = null,
    string? GenogramJson = null);
