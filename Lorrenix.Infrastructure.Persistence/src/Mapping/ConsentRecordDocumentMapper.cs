/*
 * Converts consent records between the domain aggregate and the stored document in both
 * directions. Writing flattens the customer id to text, the collection time to a UTC DateTime and
 * each decision's category to its enum name. Reading reverses these steps and rebuilds every
 * decision through its factory before rehydrating the record.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class ConsentRecordDocumentMapper
{
    internal static ConsentRecordDocument ToDocument(ConsentRecord record) => new()
    {
        Id = record.Id,
        CustomerId = record.CustomerId.Value.ToString(),
        CollectedAt = record.CollectedAt.UtcDateTime,
        ContextType = record.ContextType,
        ContextReference = record.ContextReference,
        CollectedByOperatorId = record.CollectedByOperatorId,
        CollectedByOperatorName = record.CollectedByOperatorName,
        Notes = record.Notes,
        Decisions = record.Decisions.Select(d => new ConsentDecisionDocument
        {
            ItemId = d.ItemId.Value,
            Category = d.Category.ToString(),
            ItemTitle = d.ItemTitle,
            Granted = d.Granted
        }).ToList()
    };

    /// <summary>
    /// Returns the errors of the first decision the factory rejects, so a partially rebuilt record
    /// is never produced; a document with no decisions yields a record with an empty list.
    /// </summary>
    internal static ErrorOr<ConsentRecord> ToDomain(ConsentRecordDocument doc)
    {
        // Ricostruisci le decisioni, validando category e item-id.
        var decisions = new List<ConsentDecision>(doc.Decisions.Count);
        foreach (var d in doc.Decisions)
        {
            var decision = ConsentDecision.Create(
                new ConsentItemId(d.ItemId),
                Enum.Parse<ConsentTreatmentCategory>(d.Category),
                d.ItemTitle,
                d.Granted);

            if (decision.IsError) return decision.Errors;
            decisions.Add(decision.Value);
        }

        return ConsentRecord.Rehydrate(
            id: doc.Id,
            customerId: CustomerId.Parse(doc.CustomerId),
            collectedAt: new DateTimeOffset(DateTime.SpecifyKind(doc.CollectedAt, DateTimeKind.Utc)),
            contextType: doc.ContextType,
            contextReference: doc.ContextReference,
            collectedByOperatorId: doc.CollectedByOperatorId,
            collectedByOperatorName: doc.CollectedByOperatorName,
            notes: doc.Notes,
            decisions: decisions);
    }
}
