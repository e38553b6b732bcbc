/*
 * Turns one purchase invoice line DTO into read-only display strings, all built once in the
 * constructor using Italian culture formatting. Quantities and rates use the general format, money
 * uses two decimals with group separators, and optional text fields become empty strings instead
 * of null.
 */
using System.Globalization;
using Lorrenix.Application.PurchaseInvoices;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;

public sealed class PurchaseInvoiceLineViewModel
{
    private static readonly CultureInfo It = CultureInfo.GetCultureInfo("it-IT");

    public int LineNumber { get; }
    public string Description { get; }
    public string Quantity { get; }
    public string UnitOfMeasure { get; }
    public string UnitPrice { get; }
    public string VatRate { get; }
    public string VatNature { get; }
    public string DiscountPercent { get; }
    public string LineTotal { get; }

    public PurchaseInvoiceLineViewModel(PurchaseInvoiceLineDetailDto dto)
    {
        LineNumber = dto.LineNumber;
        Description = dto.Description;
        Quantity = dto.Quantity.ToString("G", It);
        UnitOfMeasure = dto.UnitOfMeasure ?? string.Empty;
        UnitPrice = dto.UnitPrice.ToString("N2", It);
        // For example, a rate of 22 becomes "22%".
        VatRate = $"{dto.VatRate.ToString("G", It)}%";
        VatNature = dto.VatNature ?? string.Empty;
        // A zero discount shows as blank rather than "0%"; a discount of 10 shows as "10%".
        DiscountPercent = dto.DiscountPercent == 0m ? string.Empty : $"{dto.DiscountPercent.ToString("G", It)}%";
        // With it-IT rules, 1234.5 in EUR renders as "1.234,50 EUR".
        LineTotal = $"{dto.LineTotal.ToString("N2", It)} {dto.Currency}";
    }
}
