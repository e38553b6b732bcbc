namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Each of the nine systems defaults to null, so a review can carry any subset of them.
/// </summary>
public sealed record RevisioneSistemiMedica(
    SystemReviewItem? Cardiovascular = null,
    SystemReviewItem? Respiratory = null,
    SystemReviewItem? Gastrointestinal = null,
    SystemReviewItem? Genitourinary = null,
    SystemReviewItem? Neurological = null,
    SystemReviewItem? Endocrine = null,
    SystemReviewItem? Hematopoietic = null,
    SystemReviewItem? Osteoarticular = null,
    SystemReviewItem? Integumentary = null);
