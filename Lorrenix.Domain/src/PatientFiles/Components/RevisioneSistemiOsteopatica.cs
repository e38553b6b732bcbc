namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// This is a separate list of six systems, each optional like the medical review.
/// </summary>
public sealed record RevisioneSistemiOsteopatica(
    SystemReviewItem? Respiratory = null,
    SystemReviewItem? Cardiovascular = null,
    SystemReviewItem? Gastrointestinal = null,
    SystemReviewItem? Genitourinary = null,
    SystemReviewItem? Visual = null,
    SystemReviewItem? Stomatognathic = null);
