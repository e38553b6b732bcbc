/*
 * Aggregate for a patient's clinical file: the patient, the owning operator, a lifecycle status,
 * the clinical components and an append-only change history. Open creates it as a Draft. The first
 * ApplyChanges that really changes something moves it to Active, and so can Activate. Close and
 * then Archive end it, and neither state can be written to or reactivated. ApplyChanges compares
 * each component code between the current and incoming bundles. It logs a ComponentUpdateRecord
 * for each difference and then replaces the whole bundle. Reconstitute restores the stored state
 * and history without running any of these rules.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lorrenix.Domain.Customers;
using ErrorOr;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.PatientFiles;

public sealed class PatientClinicalProfile : Entity<PatientClinicalProfileId>
{
    /// <summary>
    /// Null members are left out of the snapshots of previous component values stored in the
    /// history.
    /// </summary>
    private static readonly JsonSerializerOptions SnapshotJsonOptions = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private readonly List<ComponentUpdateRecord> _history = [];

    private PatientClinicalProfile(PatientClinicalProfileId id) : base(id) { }

    public CustomerId PatientCustomerId { get; private set; } = null!;
    public OperatorId OwnerOperatorId { get; private set; } = null!;
    public ProfessionalProfile Profile { get; private set; }
    public PatientFileLifecycleStatus Status { get; private set; }
    public DateTimeOffset OpenedAt { get; private set; }
    public DateTimeOffset? ClosedAt { get; private set; }
    public DateTimeOffset? ArchivedAt { get; private set; }
    public DateTimeOffset LastUpdatedAt { get; private set; }
    public OperatorId LastUpdatedBy { get; private set; } = null!;
    public PatientSnapshot LastSnapshot { get; private set; } = null!;
    public ClinicalComponents Components { get; private set; } = ClinicalComponents.Empty;

    /// <summary>
    /// A read-only wrapper over the live list, so it shows records added later but cannot be used
    /// to add any.
    /// </summary>
    public IReadOnlyList<ComponentUpdateRecord> History => _history.AsReadOnly();

    /// <summary>
    /// LastUpdatedBy and LastSnapshot are not set here and stay null until ApplyChanges or
    /// RecordSnapshot assigns them.
    /// </summary>
    public static ErrorOr<PatientClinicalProfile> Open(
        PatientClinicalProfileId id,
        CustomerId patientCustomerId,
        OperatorId ownerOperatorId,
        ProfessionalProfile profile)
    {
        if (patientCustomerId is null)
        {
            return Error.Validation("PatientClinicalProfile.PatientCustomerId",
                "Il paziente di riferimento è obbligatorio.");
        }

        if (ownerOperatorId is null)
        {
            return Error.Validation("PatientClinicalProfile.OwnerOperatorId",
                "L'operatore titolare è obbligatorio.");
        }

        var now = DateTimeOffset.UtcNow;
        return new PatientClinicalProfile(id)
        {
            PatientCustomerId = patientCustomerId,
            OwnerOperatorId = ownerOperatorId,
            Profile = profile,
            Status = PatientFileLifecycleStatus.Draft,
            OpenedAt = now,
            LastUpdatedAt = now,
            Components = ClinicalComponents.Empty,
        };
    }

    public ErrorOr<Updated> Activate()
    {
        // Activating a file that is already Active succeeds without change.
        if (Status is PatientFileLifecycleStatus.Closed or PatientFileLifecycleStatus.Archived)
        {
            return Error.Conflict("PatientClinicalProfile.InvalidTransition",
                "Una cartella chiusa o archiviata non può essere riattivata.");
        }

        Status = PatientFileLifecycleStatus.Active;
        return Result.Updated;
    }

    public ErrorOr<Updated> Close()
    {
        if (Status == PatientFileLifecycleStatus.Archived)
        {
            return Error.Conflict("PatientClinicalProfile.InvalidTransition",
                "Una cartella archiviata non può essere chiusa.");
        }

        // Closing a closed file is a no-op success, so ClosedAt keeps the first close time.
        if (Status == PatientFileLifecycleStatus.Closed)
        {
            return Result.Updated;
        }

        Status = PatientFileLifecycleStatus.Closed;
        ClosedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    public ErrorOr<Updated> Archive()
    {
        if (Status != PatientFileLifecycleStatus.Closed)
        {
            return Error.Conflict("PatientClinicalProfile.InvalidTransition",
                "Solo le cartelle chiuse possono essere archiviate.");
        }

        Status = PatientFileLifecycleStatus.Archived;
        ArchivedAt = DateTimeOffset.UtcNow;
        return Result.Updated;
    }

    /// <summary>
    /// Returns the codes whose component changed, in AllCodes order, and mutates nothing when the
    /// list is empty.
    /// </summary>
    public ErrorOr<IReadOnlyList<AnamnesisComponentCode>> ApplyChanges(ClinicalComponents incoming, OperatorId operatorId)
    {
        if (incoming is null)
        {
            return Error.Validation("PatientClinicalProfile.Components",
                "Il bundle componenti è obbligatorio.");
        }

        if (operatorId is null)
        {
            return Error.Validation("PatientClinicalProfile.OperatorId",
                "L'operatore è obbligatorio.");
        }

        if (Status is PatientFileLifecycleStatus.Closed or PatientFileLifecycleStatus.Archived)
        {
            return Error.Conflict("PatientClinicalProfile.NotWritable",
                "Non è possibile modificare una cartella chiusa o archiviata.");
        }

        var timestamp = DateTimeOffset.UtcNow;
        var changedCodes = new List<AnamnesisComponentCode>();

        // For example, if the current bundle has A and C and the incoming one has an equal A and a
        // new B with C removed, the result is B as Set with a null snapshot and C as Cleared with
        // C's old JSON.
        foreach (var code in ClinicalComponents.AllCodes)
        {
            var previous = Components.GetByCode(code);
            var next = incoming.GetByCode(code);

            // The static Equals treats two nulls as equal, so a component absent on both sides is
            // skipped.
            if (Equals(previous, next))
            {
                continue;
            }

            var changeKind = next is null ? ComponentChangeKind.Cleared : ComponentChangeKind.Set;
            // Serializing with the runtime type keeps every member of the concrete component, not
            // only those of the declared type.
            var snapshotJson = previous is null
                ? null
                : JsonSerializer.Serialize(previous, previous.GetType(), SnapshotJsonOptions);

            // Records are appended during the loop, but only when a difference is found, so any
            // appended record also means a non-empty changedCodes and the state update below. All
            // records in one call share the same timestamp.
            _history.Add(
                ComponentUpdateRecord.Create(
                    code: code,
                    changeKind: changeKind,
                    changedBy: operatorId,
                    changedAt: timestamp,
                    previousSnapshotJson: snapshotJson));

            changedCodes.Add(code);
        }

        if (changedCodes.Count == 0)
        {
            return ErrorOrFactory.From<IReadOnlyList<AnamnesisComponentCode>>(Array.Empty<AnamnesisComponentCode>());
        }

        // The incoming bundle replaces the current one as a whole, not component by component.
        Components = incoming;
        LastUpdatedAt = timestamp;
        LastUpdatedBy = operatorId;

        // A Draft becomes Active only on a write that changed something, so an empty diff leaves
        // it a Draft.
        if (Status == PatientFileLifecycleStatus.Draft)
        {
            Status = PatientFileLifecycleStatus.Active;
        }

        return ErrorOrFactory.From<IReadOnlyList<AnamnesisComponentCode>>(changedCodes);
    }

    /// <summary>
    /// Overwrites the stored snapshot with no status check, so this works on closed or archived
    /// files too.
    /// </summary>
    public void RecordSnapshot(PatientSnapshot snapshot)
    {
        LastSnapshot = snapshot;
    }

    public static PatientClinicalProfile Reconstitute(
        PatientClinicalProfileId id,
        CustomerId patientCustomerId,
        OperatorId ownerOperatorId,
        ProfessionalProfile profile,
        PatientFileLifecycleStatus status,
        DateTimeOffset openedAt,
        DateTimeOffset? closedAt,
        DateTimeOffset? archivedAt,
        DateTimeOffset lastUpdatedAt,
        OperatorId lastUpdatedBy,
        PatientSnapshot lastSnapshot,
        ClinicalComponents components,
        IEnumerable<ComponentUpdateRecord> history)
    {
        var profileEntity = new PatientClinicalProfile(id)
        {
            PatientCustomerId = patientCustomerId,
            OwnerOperatorId = ownerOperatorId,
            Profile = profile,
            Status = status,
            OpenedAt = openedAt,
            ClosedAt = closedAt,
            ArchivedAt = archivedAt,
            LastUpdatedAt = lastUpdatedAt,
            LastUpdatedBy = lastUpdatedBy,
            LastSnapshot = lastSnapshot,
        };

        // A null bundle from storage is turned into the empty bundle, so Components is never null
        // after loading.
        profileEntity.Components = components ?? ClinicalComponents.Empty;

        profileEntity._history.AddRange(history);
        return profileEntity;
    }
}
