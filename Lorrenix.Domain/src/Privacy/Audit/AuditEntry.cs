/*
 * Holds one audit entry for an action taken about a customer: who acted, when, on which related
 * entity, with optional notes. Record builds a new entry and stamps it with the current UTC time,
 * while Rehydrate rebuilds one with the timestamp given. Neither factory validates its input.
 * Every property has a private setter and no method changes one after construction, so an entry
 * stays as it was built.
 */
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.Audit;

public sealed class AuditEntry : Entity<AuditEntryId>
{
    private AuditEntry(AuditEntryId id) : base(id) { }

    public DateTimeOffset   OccurredAt            { get; private set; }
    public Guid?            OperatorId            { get; private set; }
    public string?          OperatorName          { get; private set; }
    public AuditActionType  Action                { get; private set; }
    public CustomerId       CustomerId            { get; private set; }
    /// <summary>
    /// Stores the display name as passed next to CustomerId, so the entry keeps the name it was
    /// given when recorded.
    /// </summary>
    public string           CustomerDisplayName   { get; private set; }
    public Guid?            RelatedEntityId       { get; private set; }
    public string?          RelatedEntityType     { get; private set; }
    public string?          Notes                 { get; private set; }

    /// <summary>
    /// Operator id and name are nullable and stored untouched, so an entry can be recorded with no
    /// operator; the related entity and notes default to null.
    /// </summary>
    public static AuditEntry Record(
        AuditEntryId    id,
        AuditActionType action,
        CustomerId      customerId,
        string          customerDisplayName,
        Guid?           operatorId,
        string?         operatorName,
        Guid?           relatedEntityId   = null,
        string?         relatedEntityType = null,
        string?         notes             = null) => new(id)
    {
        OccurredAt          = DateTimeOffset.UtcNow,
        Action              = action,
        CustomerId          = customerId,
        CustomerDisplayName = customerDisplayName,
        OperatorId          = operatorId,
        OperatorName        = operatorName,
        RelatedEntityId     = relatedEntityId,
        RelatedEntityType   = relatedEntityType,
        Notes               = notes,
    };

    public static AuditEntry Rehydrate(
        AuditEntryId    id,
        DateTimeOffset  occurredAt,
        AuditActionType action,
        CustomerId      customerId,
        string          customerDisplayName,
        Guid?           operatorId,
        string?         operatorName,
        Guid?           relatedEntityId,
        string?         relatedEntityType,
        string?         notes) => new(id)
    {
        OccurredAt          = occurredAt,
        Action              = action,
        CustomerId          = customerId,
        CustomerDisplayName = customerDisplayName,
        OperatorId          = operatorId,
        OperatorName        = operatorName,
        RelatedEntityId     = relatedEntityId,
        RelatedEntityType   = relatedEntityType,
        Notes               = notes,
    };
}
