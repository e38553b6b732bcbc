/*
 * Customer repository adding lookups by name, fiscal code and VAT number, a supplier list, and a
 * vector similarity search, all wrapped in ErrorOr.
 */
using ErrorOr;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.Customers;

public interface ICustomerRepository : IRepository<CustomerId, Customer>
{
    Task<ErrorOr<IReadOnlyList<Customer>>> SearchByNameAsync(string searchTerm, CancellationToken cancellationToken = default);

    Task<ErrorOr<Customer>> GetByFiscalCodeAsync(FiscalCode fiscalCode, CancellationToken cancellationToken = default);

    Task<ErrorOr<Customer>> GetByVatNumberAsync(VatNumber vatNumber, CancellationToken cancellationToken = default);

    Task<ErrorOr<IReadOnlyList<Customer>>> GetSuppliersAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// queryVector is a float embedding of the search text, and k sets how many nearest customers
    /// are requested.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<Customer>>> SemanticSearchAsync(float[] queryVector, int k, CancellationToken cancellationToken = default);
}
