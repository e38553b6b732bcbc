/*
 * Converts a patient clinical profile between the domain aggregate and its BLite document. Enums
 * are stored as ints, and every `DateTimeOffset` is stored as its UTC `DateTime`. The patient
 * snapshot and the components are serialized to JSON strings with one shared set of options.
 * History records are mapped one by one, in both directions, by the two helpers at the end. On the
 * way back, every time gets a zero offset, so the original offset is lost.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

/// <summary>
/// Conversione fra l'aggregato <see cref="PatientClinicalProfile"/> e il
/// document BLite. Lo snapshot anagrafico viaggia come JSON opaco
/// (<see cref="PatientClinicalProfileDocument.LastSnapshotJson"/>).
/// </summary>
internal static class PatientClinicalProfileDocumentMapper
{
    /// <summary>
    /// Both directions share these options. Null properties are left out when writing, so on
    /// reading they keep whatever value the type starts with.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>
    /// Enums are cast to int, so renumbering or reordering a member changes the meaning of values
    /// already stored. `UtcDateTime` keeps only the instant, not the offset.
    /// </summary>
    internal static PatientClinicalProfileDocument ToDocument(PatientClinicalProfile p) => new()
    {
        Id = p.Id,
        PatientCustomerId = p.PatientCustomerId.Value.ToString(),
        OwnerOperatorId = p.OwnerOperatorId.Value,
        Profile = (int)p.Profile,
        Status = (int)p.Status,
        OpenedAt = p.OpenedAt.UtcDateTime,
        ClosedAt = p.ClosedAt?.UtcDateTime,
        ArchivedAt = p.ArchivedAt?.UtcDateTime,
        LastUpdatedAt = p.LastUpdatedAt.UtcDateTime,
        LastUpdatedBy = p.LastUpdatedBy?.Value,
        LastSnapshotJson = p.LastSnapshot is null
            ? null
            : JsonSerializer.Serialize(p.LastSnapshot, JsonOptions),
        ComponentsJson = JsonSerializer.Serialize(p.Components, JsonOptions),
        History = p.History.Select(ToHistoryDocument).ToList(),
    };

    internal static PatientClinicalProfile ToDomain(PatientClinicalProfileDocument doc)
    {
        // A null or empty `LastSnapshotJson` gives no snapshot, and the JSON text "null" also
        // deserializes to null.
        var lastSnapshot = string.IsNullOrEmpty(doc.LastSnapshotJson)
            ? null
            : JsonSerializer.Deserialize<PatientSnapshot>(doc.LastSnapshotJson, JsonOptions);

        // Components are never null after loading. An empty string, or JSON that deserializes to
        // null, falls back to `ClinicalComponents.Empty`.
        var components = string.IsNullOrEmpty(doc.ComponentsJson)
            ? ClinicalComponents.Empty
            : JsonSerializer.Deserialize<ClinicalComponents>(doc.ComponentsJson, JsonOptions)
                ?? ClinicalComponents.Empty;

        // Int values are cast straight to the enums with no range check. Each `DateTimeOffset` is
        // built with a zero offset, and that constructor throws if a `DateTime` comes back with
        // Local kind at a non-zero local offset.
        return PatientClinicalProfile.Reconstitute(
            id: doc.Id,
            patientCustomerId: Lorrenix.Domain.Customers.CustomerId.Parse(doc.PatientCustomerId),
            ownerOperatorId: new Lorrenix.Domain.Operators.OperatorId(doc.OwnerOperatorId),
            profile: (ProfessionalProfile)doc.Profile,
            status: (PatientFileLifecycleStatus)doc.Status,
            openedAt: new DateTimeOffset(doc.OpenedAt, TimeSpan.Zero),
            closedAt: doc.ClosedAt is { } closed ? new DateTimeOffset(closed, TimeSpan.Zero) : null,
            archivedAt: doc.ArchivedAt is { } archived ? new DateTimeOffset(archived, TimeSpan.Zero) : null,
            lastUpdatedAt: new DateTimeOffset(doc.LastUpdatedAt, TimeSpan.Zero),
            lastUpdatedBy: doc.LastUpdatedBy is { } by ? new OperatorId(by) : null,
            lastSnapshot: lastSnapshot,
            components: components,
            history: doc.History.Select(ToHistoryDomain));
    }

    // ---------------- Helpers ----------------

    private static ComponentUpdateRecordDocument ToHistoryDocument(ComponentUpdateRecord r) => new()
    {
        Id = r.Id.ToString(),
        ComponentCode = (int)r.ComponentCode,
        ChangeKind = (int)r.ChangeKind,
        ChangedAt = r.ChangedAt.UtcDateTime,
        ChangedBy = r.ChangedBy.Value,
        PreviousSnapshotJson = r.PreviousSnapshotJson,
        Notes = r.Notes,
    };

    /// <summary>
    /// This mirrors `ToHistoryDocument`. The id goes round through `ToString` and `Parse`, and
    /// `PreviousSnapshotJson` stays an opaque string that is not deserialized here.
    /// </summary>
    private static ComponentUpdateRecord ToHistoryDomain(ComponentUpdateRecordDocument d) =>
        ComponentUpdateRecord.Reconstitute(
            id: ComponentUpdateRecordId.Parse(d.Id),
            code: (AnamnesisComponentCode)d.ComponentCode,
            changeKind: (ComponentChangeKind)d.ChangeKind,
            changedAt: new DateTimeOffset(d.ChangedAt, TimeSpan.Zero),
            changedBy: new OperatorId(d.ChangedBy),
            previousSnapshotJson: d.PreviousSnapshotJson,
            notes: d.Notes);
}
