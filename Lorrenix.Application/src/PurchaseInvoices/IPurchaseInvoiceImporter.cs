using ErrorOr;
using Lorrenix.Domain.Companies;

namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>
/// Provider-specific source of electronic purchase invoices, persisted from the cloud's
/// outbox by the local import process.
/// </summary>
public interface IPurchaseInvoiceImporter
{
    /// <summary>
    /// Identifies which provider this importer serves when several are registered.
    /// </summary>
    string ImporterKey { get; }

    /// <summary>
    /// Returns the invoices still waiting for one company; an empty list means nothing is pending.
    /// </summary>
    Task<ErrorOr<IReadOnlyList<PurchaseInvoiceDto>>> FetchPendingAsync(
        CompanyId companyId,
        CancellationToken cancellationToken = default);
}
