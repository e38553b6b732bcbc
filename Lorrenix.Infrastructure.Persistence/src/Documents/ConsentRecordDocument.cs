/*
 * One consent collection event for a customer, with one decision per item; each decision copies
 * the item's category and title next to its ItemId.
 */
using Lorrenix.Domain.Privacy.Consents;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored consent collected from a customer, with one decision per consent item.
/// </summary>
public class ConsentRecordDocument
{
    public ConsentRecordId Id { get; set; } = null!;
    public string CustomerId { get; set; } = string.Empty;
    public DateTime CollectedAt { get; set; }
    public string ContextType { get; set; } = string.Empty;
    public string? ContextReference { get; set; }
    /// <summary>
    /// Both operator fields are optional, and the name is kept beside the Guid so a record can show
    /// who collected it without resolving the id.
    /// </summary>
    public Guid? CollectedByOperatorId { get; set; }
    public string? CollectedByOperatorName { get; set; }
    public string? Notes { get; set; }
    public List<ConsentDecisionDocument> Decisions { get; set; } = new();
}

public class ConsentDecisionDocument
{
    /// <summary>
    /// Category and ItemTitle are copied here, so a decision carries the item's text without a
    /// lookup by ItemId in the definition.
    /// </summary>
    public Guid ItemId { get; set; }
    public string Category { get; set; } = string.Empty;
    public string ItemTitle { get; set; } = string.Empty;
    public bool Granted { get; set; }
}
