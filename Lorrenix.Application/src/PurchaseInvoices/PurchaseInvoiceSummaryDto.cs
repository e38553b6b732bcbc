/*
 * Holds a purchase invoice's header fields, the same as the detail record but without its lines or
 * original-XML flag.
 */
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>
/// As a record, it compares equal by value across all thirteen fields.
/// </summary>
public sealed record PurchaseInvoiceSummaryDto(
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
    string ImportSource);
