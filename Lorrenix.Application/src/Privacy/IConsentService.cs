/*
 * Read-side consent queries: which consent items are active, whether a customer granted a given
 * treatment category, and that customer's latest consent record, or null.
 */
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy;

public interface IConsentService
{
    Task<IReadOnlyList<ConsentItemDto>> GetActiveItemsAsync(CancellationToken ct = default);
    Task<bool> HasGrantedAsync(CustomerId customerId, ConsentTreatmentCategory category, CancellationToken ct = default);
    Task<ConsentRecordDto?> GetLatestForCustomerAsync(CustomerId customerId, CancellationToken ct = default);
}
