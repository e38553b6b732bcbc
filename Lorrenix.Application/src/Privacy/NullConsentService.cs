/*
 * Implements IConsentService with fixed answers and no I/O: there are no active consent items and
 * no latest record for any customer.
 */
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy;

public sealed class NullConsentService : IConsentService
{
    public Task<IReadOnlyList<ConsentItemDto>> GetActiveItemsAsync(CancellationToken ct = default)
        => Task.FromResult<IReadOnlyList<ConsentItemDto>>(Array.Empty<ConsentItemDto>());

    public Task<ConsentRecordDto?> GetLatestForCustomerAsync(CustomerId customerId, CancellationToken ct = default)
        => Task.FromResult<ConsentRecordDto?>(null);

    /// <summary>
    /// Returning false means any caller that checks consent treats every category as not granted
    /// for every customer.
    /// </summary>
    public Task<bool> HasGrantedAsync(CustomerId customerId, ConsentTreatmentCategory category, CancellationToken ct = default)
        => Task.FromResult(false);
}
