namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Only Name is required. The diagnosis date may be left null.
/// </summary>
public sealed record ChronicCondition(
    string Name,
    DateTimeOffset? DiagnosisDate = null,
    string? Notes = null);
