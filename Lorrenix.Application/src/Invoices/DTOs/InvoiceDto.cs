/*
 * Immutable, flat snapshot of one invoice for the application layer: identity, type, status,
 * dates, both parties, lines, VAT summaries, payments, withholding, stamp, rivalsa, money totals,
 * transmission tracking and the XML content as text.
 */
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Application.Invoices.DTOs;

/// <summary>
/// Being a sealed record, two instances are equal when all fields match, though the list fields
/// compare by reference.
/// </summary>
public sealed record InvoiceDto(
    string Id,
    InvoiceType Type,
    InvoiceStatus Status,
    string CustomerId,
    string CompanyId,
    string Number,
    DateOnly IssueDate,
    DateOnly? ReceiptDate,
    string Currency,
    string Description,
    PartySnapshotDto Supplier,
    PartySnapshotDto Customer,
    IReadOnlyList<InvoiceLineDto> Lines,
    IReadOnlyList<VatSummaryDto> VatSummaries,
    IReadOnlyList<PaymentInfoDto> Payments,
    WithholdingTaxDto WithholdingTax,
    MoneyDto Stamp,
    RivalsaDto Rivalsa,
    MoneyDto TaxableAmount,
    MoneyDto TotalVat,
    MoneyDto GrossTotal,
    MoneyDto NetPayable,
    TransmissionDataDto TransmissionData,
    SdiTrackingDto SdiTracking,
    string XmlContent);
