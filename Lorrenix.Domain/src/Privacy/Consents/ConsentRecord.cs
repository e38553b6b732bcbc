/*
 * Records a set of consent decisions for one customer collected in a single context, with when and
 * by which operator they were gathered. Create validates the context type and requires at least
 * one decision, then stamps the collection time in UTC; Rehydrate restores stored values without
 * checks. Decisions live in a private list exposed read-only, and no method adds or removes any
 * after construction.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.Consents;

public sealed class ConsentRecord : Entity<ConsentRecordId>
{
    /// <summary>
    /// Filled only by the factories' AddRange; Decisions hands out this same list typed as
    /// read-only.
    /// </summary>
    private readonly List<ConsentDecision> _decisions = [];

    public string ContextType { get; private set; } = string.Empty;

    private ConsentRecord(ConsentRecordId id) : base(id) { }

    public CustomerId      CustomerId         { get; private set; }
    public DateTimeOffset  CollectedAt        { get; private set; }
    public string?         ContextReference   { get; private set; }
    public Guid?           CollectedByOperatorId   { get; private set; }
    public string?         CollectedByOperatorName { get; private set; }
    public string?         Notes              { get; private set; }
    public IReadOnlyList<ConsentDecision> Decisions => _decisions;

    public static ErrorOr<ConsentRecord> Create(
        ConsentRecordId id,
        CustomerId      customerId,
        string          contextType,
        IEnumerable<ConsentDecision> decisions,
        Guid?   collectedByOperatorId   = null,
        string? collectedByOperatorName = null,
        string? contextReference        = null,
        string? notes                   = null)
    {
        if (string.IsNullOrWhiteSpace(contextType))
            return Error.Validation("ConsentRecord.ContextType", "Il tipo di contesto è obbligatorio.");

        // Materialized once so the count check and AddRange see the same items. For example, an
        // empty array fails here with a validation error.
        var decisionList = decisions.ToList();
        if (decisionList.Count == 0)
            return Error.Validation("ConsentRecord.Decisions", "Almeno una decisione di consenso è obbligatoria.");

        // Context type, reference and notes are trimmed, and null ones stay null; the operator
        // name is stored as passed. Decisions are added afterwards because the list has no setter.
        var entity = new ConsentRecord(id)
        {
            CustomerId                = customerId,
            CollectedAt               = DateTimeOffset.UtcNow,
            ContextType               = contextType.Trim(),
            ContextReference          = contextReference?.Trim(),
            CollectedByOperatorId     = collectedByOperatorId,
            CollectedByOperatorName   = collectedByOperatorName,
            Notes                     = notes?.Trim(),
        };
        entity._decisions.AddRange(decisionList);
        return entity;
    }

    public static ConsentRecord Rehydrate(
        ConsentRecordId id,
        CustomerId      customerId,
        DateTimeOffset  collectedAt,
        string          contextType,
        string?         contextReference,
        Guid?           collectedByOperatorId,
        string?         collectedByOperatorName,
        string?         notes,
        IEnumerable<ConsentDecision> decisions)
    {
        var entity = new ConsentRecord(id)
        {
            CustomerId              = customerId,
            CollectedAt             = collectedAt,
            ContextType             = contextType,
            ContextReference        = contextReference,
            CollectedByOperatorId   = collectedByOperatorId,
            CollectedByOperatorName = collectedByOperatorName,
            Notes                   = notes,
        };
        // There is no empty check here, so a stored record without decisions rehydrates with an
        // empty list.
        entity._decisions.AddRange(decisions);
        return entity;
    }
}
