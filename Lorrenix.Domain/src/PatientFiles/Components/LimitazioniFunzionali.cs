namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Limitations in daily living (ADL), at work and in sport.
/// </summary>
public sealed record LimitazioniFunzionali(
    IReadOnlyList<FunctionalLimitation> Adl,
    string? WorkLimitations = null,
    string? SportLimitations = null);

/// <summary>
/// One daily activity and how much it is limited, from 0 (not at all) to 4.
/// </summary>
public sealed record FunctionalLimitation(string ActivityCode, int Severity);
