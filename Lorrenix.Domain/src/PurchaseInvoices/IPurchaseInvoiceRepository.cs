/*
 * Purchase invoice repository adding a per-company list, with optional date and status filters,
 * and a duplicate check.
 */
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Repositories;

namespace Lorrenix.Domain.PurchaseInvoices;

public interface IPurchaseInvoiceRepository : IRepository<PurchaseInvoiceId, PurchaseInvoice>
{
    Task<List<PurchaseInvoice>> GetByCompanyAsync(
        CompanyId companyId,
        DateOnly? from = null,
        DateOnly? to = null,
        PurchaseInvoiceStatus? status = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// A supplier document number counts as existing only for the same company and the same issue
    /// date.
    /// </summary>
    Task<bool> ExistsBySupplierDocumentNumberAsync(
        CompanyId companyId,
        string supplierDocumentNumber,
        DateOnly issueDate,
        CancellationToken cancellationToken = default);
}
