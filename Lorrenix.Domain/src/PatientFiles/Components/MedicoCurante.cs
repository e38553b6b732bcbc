namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// General practitioner (GP) currently following the patient outside the clinic.
/// </summary>
public sealed record MedicoCurante(
    string FullName,
    string? Phone = null,
    string? Email = null,
    string? Organization = null,
    string? Notes = null);
