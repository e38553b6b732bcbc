/*
 * Positional record of a patient's musculoskeletal history; every section defaults to null when
 * not recorded.
 */
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// Record equality compares these lists by reference, not by content.
/// </summary>
public sealed record AnamnesiLocomotore(
    IReadOnlyList<string>? PreviousEpisodes = null,
    IReadOnlyList<SurgicalHistoryItem>? OrthopedicSurgeries = null,
    IReadOnlyList<TraumaHistoryItem>? TraumaHistory = null,
    IReadOnlyList<InstrumentalExam>? RelatedExams = null,
    string? PostOpProtocolNotes = null);
