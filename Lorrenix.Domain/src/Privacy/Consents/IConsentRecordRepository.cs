/*
 * Appends consent records and reads either a customer's full history or only the latest record.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Domain.Privacy.Consents;

public interface IConsentRecordRepository
{
    Task<ErrorOr<ConsentRecord>> AddAsync(ConsentRecord record, CancellationToken ct = default);
    Task<IReadOnlyList<ConsentRecord>> GetByCustomerAsync(CustomerId customerId, CancellationToken ct = default);
    /// <summary>
    /// The nullable return means a customer with no record gets null.
    /// </summary>
    Task<ConsentRecord?> GetLatestByCustomerAsync(CustomerId customerId, CancellationToken ct = default);
}
