using Lorrenix.Domain.Privacy.Audit;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of an audit entry; OccurredAt is UTC and Action is the enum name.
/// </summary>
public class AuditEntryDocument
{
    public AuditEntryId Id { get; set; } = null!;
    public DateTime OccurredAt { get; set; }
    public string Action { get; set; } = string.Empty;
    public Guid? OperatorId { get; set; }
    public string? OperatorName { get; set; }
    public string CustomerId { get; set; } = string.Empty;
    public string? CustomerDisplayName { get; set; }
    public Guid? RelatedEntityId { get; set; }
    public string? RelatedEntityType { get; set; }
    public string? Notes { get; set; }
}
