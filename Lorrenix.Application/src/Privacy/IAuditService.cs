using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy;

public interface IAuditService
{
    /// <summary>
    /// Records a non-fatal, best-effort audit event. Implementations must swallow storage/transport
    /// failures (including the offline-server case) so that the originating operation is never
    /// rolled back or turned into an error because auditing could not complete.
    /// </summary>
    Task RecordAsync(
        AuditActionType action,
        CustomerId customerId,
        string? customerDisplayName = null,
        Guid? relatedEntityId = null,
        string? relatedEntityType = null,
        string? notes = null,
        CancellationToken ct = default);
}
