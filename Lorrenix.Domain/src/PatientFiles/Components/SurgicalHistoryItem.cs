namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Only Type is required. ScarsPresent defaults to false.
/// </summary>
public sealed record SurgicalHistoryItem(
    string Type,
    DateTimeOffset? Date = null,
    string? Complications = null,
    bool ScarsPresent = false);
