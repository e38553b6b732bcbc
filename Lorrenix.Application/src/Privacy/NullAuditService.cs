/*
 * Implements IAuditService as a no-op. RecordAsync ignores every argument, including the
 * cancellation token, and returns an already completed task, so no audit entry is written.
 */
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy;

public sealed class NullAuditService : IAuditService
{
    public Task RecordAsync(
        AuditActionType action,
        CustomerId customerId,
        string? customerDisplayName = null,
        Guid? relatedEntityId = null,
        string? relatedEntityType = null,
        string? notes = null,
        CancellationToken ct = default)
        => Task.CompletedTask;
}
