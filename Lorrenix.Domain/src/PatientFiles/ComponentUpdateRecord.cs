/*
 * Records one change to a single anamnesis component in a clinical profile. It keeps what kind of
 * change it was, who made it and when, and the component's previous value serialized as JSON.
 * Create is internal and draws a fresh id, so new records come from inside the domain assembly.
 * PatientClinicalProfile.ApplyChanges calls it once for each changed code. Reconstitute takes a
 * stored id and values to rebuild records loaded from storage.
 */
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.PatientFiles;

public sealed class ComponentUpdateRecord : Entity<ComponentUpdateRecordId>
{
    private ComponentUpdateRecord(ComponentUpdateRecordId id) : base(id) { }

    public AnamnesisComponentCode ComponentCode { get; private set; }
    public ComponentChangeKind ChangeKind { get; private set; }
    public DateTimeOffset ChangedAt { get; private set; }
    public OperatorId ChangedBy { get; private set; } = null!;
    /// <summary>
    /// Null when the component had no earlier value, meaning the change set it for the first time.
    /// </summary>
    public string? PreviousSnapshotJson { get; private set; }
    /// <summary>
    /// ApplyChanges never passes notes, so records it creates leave this null.
    /// </summary>
    public string? Notes { get; private set; }

    internal static ComponentUpdateRecord Create(
        AnamnesisComponentCode code,
        ComponentChangeKind changeKind,
        OperatorId changedBy,
        DateTimeOffset changedAt,
        string? previousSnapshotJson,
        string? notes = null)
    {
        return new ComponentUpdateRecord(ComponentUpdateRecordId.New())
        {
            ComponentCode = code,
            ChangeKind = changeKind,
            ChangedAt = changedAt,
            ChangedBy = changedBy,
            PreviousSnapshotJson = previousSnapshotJson,
            Notes = notes,
        };
    }

    public static ComponentUpdateRecord Reconstitute(
        ComponentUpdateRecordId id,
        AnamnesisComponentCode code,
        ComponentChangeKind changeKind,
        DateTimeOffset changedAt,
        OperatorId changedBy,
        string? previousSnapshotJson,
        string? notes)
    {
        return new ComponentUpdateRecord(id)
        {
            ComponentCode = code,
            ChangeKind = changeKind,
            ChangedAt = changedAt,
            ChangedBy = changedBy,
            PreviousSnapshotJson = previousSnapshotJson,
            Notes = notes,
        };
    }
}
