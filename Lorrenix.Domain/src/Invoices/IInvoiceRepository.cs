/*
 * Invoice repository adding filtered lists by customer, status, year, company with year, and STS
 * eligibility from a date, plus a vector search. Every result comes wrapped in ErrorOr.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Invoices;

public interface IInvoiceRepository : IRepository<InvoiceId, Invoice>
{
    Task<ErrorOr<IReadOnlyList<Invoice>>> GetByCustomerAsync(CustomerId customerId, CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<Invoice>>> GetByStatusAsync(InvoiceStatus status, CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<Invoice>>> GetByYearAsync(int year, CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<Invoice>>> GetByCompanyAndYearAsync(CompanyId companyId, int year, CancellationToken cancellationToken = default);

    /// <summary>
    /// fromDate bounds the STS-eligible invoices returned; the eligibility test itself is not part
    /// of this signature.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<Invoice>>> GetEligibleForStsAsync(DateOnly fromDate, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a query embedding and a count k, as the customer search does.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<Invoice>>> SemanticSearchAsync(float[] queryVector, int k, CancellationToken cancellationToken = default);
}
