/*
 * Stored patient file: the patient and owning operator, lifecycle dates, Profile and Status as
 * integers, the current components as one JSON string, and a history list. Each history entry
 * records one component change, with the snapshot taken before it.
 */
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored patient file. Profile and Status are the enum numbers; the components and the last
/// snapshot are kept as JSON.
/// </summary>
public class PatientClinicalProfileDocument
{
    public PatientClinicalProfileId Id { get; set; } = null!;
    public string PatientCustomerId { get; set; } = string.Empty;
    public Guid OwnerOperatorId { get; set; }
    /// <summary>
    /// Because these are enum numbers, renumbering the enums would change how existing documents
    /// read.
    /// </summary>
    public int Profile { get; set; }
    public int Status { get; set; }
    public DateTime OpenedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    public DateTime? ArchivedAt { get; set; }
    public DateTime LastUpdatedAt { get; set; }
    public Guid? LastUpdatedBy { get; set; }
    public string? LastSnapshotJson { get; set; }
    /// <summary>
    /// ComponentsJson holds the current state, while each history entry's PreviousSnapshotJson
    /// holds the state before that change.
    /// </summary>
    public string ComponentsJson { get; set; } = string.Empty;
    public List<ComponentUpdateRecordDocument> History { get; set; } = new();
}

public class ComponentUpdateRecordDocument
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// ComponentCode and ChangeKind are stored as integers as well, with the same dependence on
    /// stable enum numbers.
    /// </summary>
    public int ComponentCode { get; set; }
    public int ChangeKind { get; set; }
    public DateTime ChangedAt { get; set; }
    public Guid ChangedBy { get; set; }
    public string? PreviousSnapshotJson { get; set; }
    public string? Notes { get; set; }
}
