/*
 * Converts a domain purchase invoice into flat DTOs for list and detail views. ToSummary turns the
 * ids into strings, works out a supplier display name and takes the plain amounts out of the money
 * values. ToDetail calls ToSummary first, reuses its fields, and adds the projected lines plus a
 * flag for whether original XML is stored.
 */
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>Mapping dal dominio a DTO per le fatture d'acquisto.</summary>
internal static class PurchaseInvoiceMapper
{
    /// <summary>Mapping da dominio a <see cref="PurchaseInvoiceSummaryDto"/>.</summary>
    internal static PurchaseInvoiceSummaryDto ToSummary(PurchaseInvoice invoice)
    {
        var invoiceId = invoice.Id.ToString();
        var companyId = invoice.CompanyId.ToString();
        // SupplierId is nullable, so it is converted to a string only when present and stays null
        // otherwise.
        var anagraficaId = invoice.SupplierId?.ToString();
        // The company name wins when set. Otherwise first and last name are joined with a space
        // and trimmed, e.g. "Anna" with a null last name gives "Anna ", then "Anna". With no
        // supplier, or with all three fields null, the name is null.
        var displayName = invoice.Supplier?.CompanyName
            ?? (invoice.Supplier?.FirstName is not null || invoice.Supplier?.LastName is not null
                ? $"{invoice.Supplier!.FirstName} {invoice.Supplier.LastName}".Trim()
                : null);

        // The null-forgiving operators only silence compiler warnings, so a null supplier id or
        // name is passed into the DTO unchanged.
        return new PurchaseInvoiceSummaryDto(
            Id: invoiceId,
            CompanyId: companyId,
            SupplierId: anagraficaId!,
            SupplierName: displayName!,
            SupplierDocumentNumber: invoice.SupplierDocumentNumber,
            IssueDate: invoice.IssueDate,
            ReceiptDate: invoice.ReceiptDate,
            Status: invoice.Status,
            TaxableAmount: invoice.TaxableAmount.Amount,
            VatAmount: invoice.VatAmount.Amount,
            TotalAmount: invoice.TotalAmount.Amount,
            Currency: invoice.Currency,
            ImportSource: invoice.ImportSource);
    }

    /// <summary>Mapping da dominio a <see cref="PurchaseInvoiceDetailDto"/> (incluso righe).</summary>
    internal static PurchaseInvoiceDetailDto ToDetail(PurchaseInvoice invoice)
    {
        var summary = ToSummary(invoice);
        // Each line's currency comes from its own unit price rather than the invoice, and a
        // missing discount becomes 0. ToList makes the DTO hold a fixed list.
        var lines = invoice.Lines.Select(l =>
            new PurchaseInvoiceLineDetailDto(
                LineNumber: l.LineNumber,
                Description: l.Description,
                Quantity: l.Quantity,
                UnitOfMeasure: l.UnitOfMeasure,
                UnitPrice: l.UnitPrice.Amount,
                VatRate: l.VatRate,
                VatNature: l.VatNature,
                DiscountPercent: l.DiscountPercent ?? 0m,
                LineTotal: l.LineTotal.Amount,
                Currency: l.UnitPrice.Currency)).ToList();

        return new PurchaseInvoiceDetailDto(
            Id: summary.Id,
            CompanyId: summary.CompanyId,
            SupplierId: summary.SupplierId,
            SupplierName: summary.SupplierName,
            SupplierDocumentNumber: summary.SupplierDocumentNumber,
            IssueDate: summary.IssueDate,
            ReceiptDate: summary.ReceiptDate,
            Status: summary.Status,
            TaxableAmount: summary.TaxableAmount,
            VatAmount: summary.VatAmount,
            TotalAmount: summary.TotalAmount,
            Currency: summary.Currency,
            ImportSource: summary.ImportSource,
            HasOriginalXml: invoice.OriginalXml is not null,
            Lines: lines);
    }
}
