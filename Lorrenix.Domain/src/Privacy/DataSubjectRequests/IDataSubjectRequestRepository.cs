/*
 * Data subject request repository adding lists filtered by status, by customer, and overdue as of
 * a date.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Privacy.DataSubjectRequests;

public interface IDataSubjectRequestRepository : IRepository<DataSubjectRequestId, DataSubjectRequest>
{
    Task<IReadOnlyList<DataSubjectRequest>> GetFilteredAsync(
        DataSubjectRequestStatus? status = null,
        CancellationToken ct = default);

    Task<IReadOnlyList<DataSubjectRequest>> GetByCustomerAsync(
        CustomerId customerId,
        CancellationToken ct = default);

    /// <summary>
    /// asOf is passed in rather than read from a clock, so the caller chooses the reference day.
    /// </summary>
    Task<IReadOnlyList<DataSubjectRequest>> GetOverdueAsync(
        DateOnly asOf,
        CancellationToken ct = default);
}
