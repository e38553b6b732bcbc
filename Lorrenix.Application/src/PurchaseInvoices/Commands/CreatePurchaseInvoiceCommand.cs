using ErrorOr;
using Lorrenix.Domain.PurchaseInvoices;
using Synaptrix;

namespace Lorrenix.Application.PurchaseInvoices.Commands;

/// <summary>Crea una nuova fattura fornitore per un fornitore della compagnia.</summary>
public sealed record CreatePurchaseInvoiceCommand(
    string CompanyId,
    string SupplierDocumentNumber,
    DateOnly IssueDate,
    string SupplierId,
    string Currency = "EUR")
    : IRequest<ErrorOr<PurchaseInvoiceSummaryDto>>;
