namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Health of one relative: current status, or the cause of death.
/// </summary>
public sealed record RelativeHealth(
    string Relationship,
    string? HealthStatus = null,
    string? CauseOfDeath = null);
