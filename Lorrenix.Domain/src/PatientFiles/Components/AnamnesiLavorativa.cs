/*
 * Value-equal immutable record of optional occupational details, each defaulting to null.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record AnamnesiLavorativa(
    string? CurrentOccupation = null,
    string? PreviousOccupations = null,
    IReadOnlyList<string>? RiskFactors = null,
    string? RecentChanges = null,
    string? EnvironmentalRisks = null);
