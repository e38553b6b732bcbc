namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Only Notes is optional. The other three values have no defaults.
/// </summary>
public sealed record EmergencyContact(
    string FullName,
    string Relationship,
    string Phone,
    string? Notes = null);
