/*
 * Converts audit entries to storage documents and back. The time is stored as a UTC DateTime, the
 * action as its enum name and the customer id as a string, which CustomerId.Parse reads back.
 */
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Domain.Customers;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class AuditEntryDocumentMapper
{
    /// <summary>
    /// UtcDateTime stores the instant with a Utc kind and drops the original offset.
    /// </summary>
    internal static AuditEntryDocument ToDocument(Lorrenix.Domain.Privacy.Audit.AuditEntry entry) => new()
    {
        Id = entry.Id,
        OccurredAt = entry.OccurredAt.UtcDateTime,
        Action = entry.Action.ToString(),
        OperatorId = entry.OperatorId,
        OperatorName = entry.OperatorName,
        CustomerId = entry.CustomerId.Value.ToString(),
        CustomerDisplayName = entry.CustomerDisplayName,
        RelatedEntityId = entry.RelatedEntityId,
        RelatedEntityType = entry.RelatedEntityType,
        Notes = entry.Notes
    };

    /// <summary>
    /// SpecifyKind marks the stored value as UTC, so the rebuilt DateTimeOffset always has offset
    /// zero whatever kind the store returns. An unrecognised action name falls back to
    /// CustomerCreated instead of throwing. Rehydrate takes the customer id before the operator
    /// fields, which is a different order from the document's properties.
    /// </summary>
    internal static Lorrenix.Domain.Privacy.Audit.AuditEntry ToDomain(AuditEntryDocument doc) =>
        Lorrenix.Domain.Privacy.Audit.AuditEntry.Rehydrate(
            doc.Id,
            new DateTimeOffset(DateTime.SpecifyKind(doc.OccurredAt, DateTimeKind.Utc)),
            Enum.TryParse<AuditActionType>(doc.Action, out var action) ? action : AuditActionType.CustomerCreated,
            CustomerId.Parse(doc.CustomerId),
            doc.CustomerDisplayName,
            doc.OperatorId,
            doc.OperatorName,
            doc.RelatedEntityId,
            doc.RelatedEntityType,
            doc.Notes);
}
