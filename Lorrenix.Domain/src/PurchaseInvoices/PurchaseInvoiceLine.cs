using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Domain.PurchaseInvoices;

/// <summary>
/// Riga di una fattura fornitore. LineTotal and VatAmount are worked out as on a sales invoice
/// line: the discount applies to the rounded gross, VAT to the rounded line total.
/// </summary>
public sealed record PurchaseInvoiceLine(
    int LineNumber,
    string Description,
    decimal Quantity,
    string? UnitOfMeasure,
    Money UnitPrice,
    decimal VatRate,
    string? VatNature,
    decimal? DiscountPercent)
{
    public Money LineTotal
    {
        get
        {
            var gross = UnitPrice.Multiply(Quantity);
            return DiscountPercent is > 0
                ? gross.Multiply(1 - DiscountPercent.Value / 100m)
                : gross;
        }
    }

    public Money VatAmount => LineTotal.Multiply(VatRate / 100m);
}
