using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>DTO di una fattura d'acquisto con fornitore e righe.</summary>
public sealed record PurchaseInvoiceDto(
    string SupplierDocumentNumber,
    DateOnly IssueDate,
    DateOnly? ReceiptDate,
    string Currency,
    string XmlContent,
    string ImportSource,
    PartySnapshot Supplier,
    IReadOnlyList<PurchaseInvoiceLineDto> Lines);
