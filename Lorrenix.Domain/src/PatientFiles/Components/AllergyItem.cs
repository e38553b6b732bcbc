namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Only Allergen and Category are required. Severity and Reaction default to null.
/// </summary>
public sealed record AllergyItem(
    string Allergen,
    AllergyCategory Category,
    string? Severity = null,
    string? Reaction = null);
