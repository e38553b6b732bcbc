/*
 * Value-equal immutable record of optional history details; every parameter defaults to null, so
 * callers may give any subset.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record AnamnesiGinecologica(
    string? CycleRegularity = null,
    int? Pregnancies = null,
    int? Births = null,
    string? BirthsDetails = null,
    bool? Menopause = null,
    DateTimeOffset? MenopauseDate = null,
    string? Notes = null);
