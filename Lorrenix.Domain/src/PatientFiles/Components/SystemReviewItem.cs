namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// One body system in a review: a null HasIssue means the question was not asked.
/// </summary>
public sealed record SystemReviewItem(bool? HasIssue = null, string? Notes = null);
