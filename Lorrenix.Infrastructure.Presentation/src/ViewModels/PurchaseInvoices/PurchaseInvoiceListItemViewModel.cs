/*
 * Wraps a purchase invoice summary for one list row, keeping the raw typed values such as dates,
 * status and decimal total. Display strings are computed on each property read. A null supplier
 * name shows as a dash, and the status labels match the detail view's Italian mapping.
 */
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;

/// <summary>
/// ViewModel wrapping a <see cref="PurchaseInvoiceSummaryDto"/> for the list view.
/// </summary>
public sealed class PurchaseInvoiceListItemViewModel
{
    public PurchaseInvoiceListItemViewModel(PurchaseInvoiceSummaryDto dto)
    {
        Id = dto.Id;
        SupplierName = dto.SupplierName;
        DocumentNumber = dto.SupplierDocumentNumber;
        IssueDate = dto.IssueDate;
        ReceiptDate = dto.ReceiptDate;
        Status = dto.Status;
        TotalAmount = dto.TotalAmount;
        Currency = dto.Currency;
        ImportSource = dto.ImportSource;
    }

    public string Id { get; }
    public string? SupplierName { get; }
    public string? DocumentNumber { get; }
    public DateOnly IssueDate { get; }
    public DateOnly? ReceiptDate { get; }
    public PurchaseInvoiceStatus Status { get; }
    public decimal TotalAmount { get; }
    public string Currency { get; }
    public string? ImportSource { get; }

    /// <summary>
    /// Formatted without a provider, so the separators follow the current culture.
    /// </summary>
    public string DisplayDate => IssueDate.ToString("dd/MM/yyyy");
    /// <summary>
    /// Uses the current culture rather than a fixed one: 1234.5 with currency "EUR" gives "1,234.50
    /// EUR" under en-US.
    /// </summary>
    public string DisplayTotal => $"{TotalAmount:N2} {Currency}";
    public string DisplaySupplier => SupplierName ?? "—";

    public string StatusLabel => Status switch
    {
        PurchaseInvoiceStatus.Draft => "Bozza",
        PurchaseInvoiceStatus.Registered => "Registrata",
        PurchaseInvoiceStatus.Paid => "Pagata",
        PurchaseInvoiceStatus.Discarded => "Scartata",
        _ => Status.ToString()
    };
}
