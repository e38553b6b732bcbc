/*
 * Appends audit entries and reads them back, either per customer or as filtered pages with a
 * matching count.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Domain.Privacy.Audit;

public interface IAuditEntryRepository
{
    Task<ErrorOr<Success>> AddAsync(AuditEntry entry, CancellationToken ct = default);

    Task<IReadOnlyList<AuditEntry>> GetByCustomerAsync(CustomerId customerId, CancellationToken ct = default);

    /// <summary>
    /// Every filter is optional. CountAsync takes the same filters, so a pager can work out the
    /// page total: for example, 45 entries at pageSize 20 give 3 pages.
    /// </summary>
    Task<IReadOnlyList<AuditEntry>> GetPagedAsync(
        int page,
        int pageSize,
        Guid? operatorId = null,
        CustomerId? customerId = null,
        AuditActionType? action = null,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default);

    Task<int> CountAsync(
        Guid? operatorId = null,
        CustomerId? customerId = null,
        AuditActionType? action = null,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default);
}
