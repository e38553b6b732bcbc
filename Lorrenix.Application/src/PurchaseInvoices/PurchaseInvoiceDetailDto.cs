/*
 * Holds one purchase invoice as an immutable record, with its supplier, dates, status, amounts,
 * import source and line items.
 */
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>
/// ReceiptDate may be null, and nothing here checks the amounts against each other.
/// </summary>
public sealed record PurchaseInvoiceDetailDto(
    string Id,
    string CompanyId,
    string SupplierId,
    string SupplierName,
    string SupplierDocumentNumber,
    DateOnly IssueDate,
    DateOnly? ReceiptDate,
    PurchaseInvoiceStatus Status,
    decimal TaxableAmount,
    decimal VatAmount,
    decimal TotalAmount,
    string Currency,
    string ImportSource,
    bool HasOriginalXml,
    IReadOnlyList<PurchaseInvoiceLineDetailDto> Lines);
