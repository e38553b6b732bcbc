namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Esame strumentale (RX, RM, ecografia...) with its date and findings.
/// </summary>
public sealed record InstrumentalExam(
    string Type,
    DateTimeOffset? Date = null,
    string? Findings = null);
