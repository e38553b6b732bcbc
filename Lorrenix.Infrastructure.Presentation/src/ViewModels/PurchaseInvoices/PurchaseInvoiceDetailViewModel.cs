/*
 * Builds display-ready text from a purchase invoice detail DTO once, in the constructor. Status
 * becomes an Italian label, dates become day/month/year text, missing values get a dash or a
 * default source label, and amounts use Italian number style with the currency appended. Each line
 * gets its own line view model, and every property is read-only after construction.
 */
using System.Globalization;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;

/// <summary>
/// ViewModel for the purchase invoice detail view.
/// </summary>
public sealed class PurchaseInvoiceDetailViewModel
{
    /// <summary>
    /// Fixed Italian culture for amounts, so 1234.5 becomes "1.234,50" whatever the machine culture
    /// is.
    /// </summary>
    private static readonly CultureInfo It = CultureInfo.GetCultureInfo("it-IT");

    public PurchaseInvoiceDetailViewModel(PurchaseInvoiceDetailDto dto)
    {
        Id = dto.Id;
        DocumentNumber = dto.SupplierDocumentNumber;
        // A status outside the four mapped values falls back to its enum member name instead of
        // throwing.
        StatusLabel = dto.Status switch
        {
            PurchaseInvoiceStatus.Draft => "Bozza",
            PurchaseInvoiceStatus.Registered => "Registrata",
            PurchaseInvoiceStatus.Paid => "Pagata",
            PurchaseInvoiceStatus.Discarded => "Scartata",
            _ => dto.Status.ToString()
        };
        // No format provider is passed, so each "/" is replaced by the current culture's date
        // separator.
        IssueDate = dto.IssueDate.ToString("dd/MM/yyyy");
        ReceiptDate = dto.ReceiptDate?.ToString("dd/MM/yyyy") ?? "—";
        Currency = dto.Currency;
        ImportSource = dto.ImportSource ?? "Manuale";
        HasOriginalXml = dto.HasOriginalXml;
        SupplierName = dto.SupplierName ?? "—";
        // Set only from whether a supplier id is present; the three supplier detail strings below
        // are always empty.
        HasSupplierDetails = dto.SupplierId is not null;
        SupplierVatId = string.Empty;
        SupplierFiscalCode = string.Empty;
        SupplierAddress = string.Empty;
        // ToList materialises the lines once, so HasLines and the view read a fixed count.
        Lines = dto.Lines.Select(l => new PurchaseInvoiceLineViewModel(l)).ToList();
        TaxableAmount = dto.TaxableAmount.ToString("N2", It) + " " + dto.Currency;
        VatAmount = dto.VatAmount.ToString("N2", It) + " " + dto.Currency;
        TotalAmount = dto.TotalAmount.ToString("N2", It) + " " + dto.Currency;
    }

    public string Id { get; }
    public string DocumentNumber { get; }
    public string StatusLabel { get; }
    public string IssueDate { get; }
    public string ReceiptDate { get; }
    public string Currency { get; }
    public string ImportSource { get; }
    public bool HasOriginalXml { get; }

    public string SupplierName { get; }
    public string SupplierVatId { get; }
    public string SupplierFiscalCode { get; }
    public string SupplierAddress { get; }
    public bool HasSupplierDetails { get; }

    public IReadOnlyList<PurchaseInvoiceLineViewModel> Lines { get; }
    public bool HasLines => Lines.Count > 0;

    public string TaxableAmount { get; }
    public string VatAmount { get; }
    public string TotalAmount { get; }
}
