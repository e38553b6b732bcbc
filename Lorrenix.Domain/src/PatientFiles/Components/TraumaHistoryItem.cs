namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Only Description is required. The date and mechanism may be left null.
/// </summary>
public sealed record TraumaHistoryItem(
    string Description,
    DateTimeOffset? Date = null,
    string? Mechanism = null);
