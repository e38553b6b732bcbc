/*
 * Builds one invoice line from checked inputs and fixes its taxable total and VAT at construction.
 * Create runs its checks in order and returns the first validation error; if all pass, it trims
 * the text fields and calls the private constructor. The constructor derives LineTotal from
 * UnitPrice, Quantity and any discount, then VatAmount from LineTotal. Each Money multiplication
 * rounds to two decimals, so VAT is computed on an already rounded total.
 */
using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Riga della fattura elettronica (blocco 2.2.1 FatturaElettronicaBody).
/// Corrisponde a un elemento <![CDATA[<DettaglioLinee>]]> del tracciato XML.
/// </summary>
public sealed class InvoiceLine : ValueObject
{
    public int LineNumber { get; }
    public string Description { get; }
    public decimal Quantity { get; }
    public string? UnitOfMeasure { get; }
    public Money UnitPrice { get; }
    public decimal VatRate { get; }
    public string? VatNature { get; }

    /// <summary>Sconto percentuale sulla riga (0-100). Null = nessuno sconto.</summary>
    public decimal? DiscountPercent { get; }

    /// <summary>
    /// Imponibile della riga: PrezzoUnitario × Quantità, ridotto dello sconto percentuale se presente.
    /// Calcolato alla costruzione della riga.
    /// </summary>
    public Money LineTotal { get; }

    /// <summary>
    /// Imposta dovuta sulla riga: LineTotal × VatRate / 100.
    /// </summary>
    public Money VatAmount { get; }

    /// <summary>
    /// Private, so every instance goes through the checks in Create.
    /// </summary>
    private InvoiceLine(
        int lineNumber,
        string description,
        decimal quantity,
        string? unitOfMeasure,
        Money unitPrice,
        decimal vatRate,
        string? vatNature,
        decimal? discountPercent)
    {
        LineNumber = lineNumber;
        Description = description;
        Quantity = quantity;
        UnitOfMeasure = unitOfMeasure;
        UnitPrice = unitPrice;
        VatRate = vatRate;
        VatNature = vatNature;
        DiscountPercent = discountPercent;

        // Calcolo derivato dall'imponibile e immutabile
        var gross = unitPrice.Multiply(quantity);
        // A null or zero discount leaves the gross unchanged. Example: 3 × 10.00 = 30.00; with a
        // 15% discount, 30.00 × 0.85 = 25.50.
        LineTotal = discountPercent.HasValue && discountPercent > 0
            ? gross.Multiply(1 - discountPercent.Value / 100m)
            : gross;
        // VAT is taken from the rounded LineTotal and rounded again. Example: 25.50 × 22 / 100 =
        // 5.61.
        VatAmount = LineTotal.Multiply(vatRate / 100m);
    }

    public static ErrorOr<InvoiceLine> Create(
        int lineNumber,
        string description,
        decimal quantity,
        Money unitPrice,
        decimal vatRate,
        string? vatNature = null,
        string? unitOfMeasure = null,
        decimal? discountPercent = null)
    {
        if (lineNumber <= 0)
        {
            return Error.Validation("InvoiceLine.LineNumber", "Il numero riga deve essere positivo.");
        }

        if (string.IsNullOrWhiteSpace(description))
        {
            return Error.Validation("InvoiceLine.Description", "La descrizione non può essere vuota.");
        }

        // Only zero is rejected, so a negative quantity passes and gives negative totals.
        if (quantity == 0)
        {
            return Error.Validation("InvoiceLine.Quantity", "La quantità non può essere zero.");
        }

        if (vatRate < 0 || vatRate > 100)
        {
            return Error.Validation("InvoiceLine.VatRate", "L'aliquota IVA deve essere compresa tra 0 e 100.");
        }

        // A zero rate is accepted only when a nature code explains it.
        if (vatRate == 0 && string.IsNullOrWhiteSpace(vatNature))
        {
            return Error.Validation(
                "InvoiceLine.VatNature",
                "La natura dell'operazione (Natura) è obbligatoria per le righe con aliquota IVA pari a zero.");
        }

        // A null discount skips this check. The bounds are inclusive, so 100 yields a zero
        // LineTotal.
        if (discountPercent.HasValue && (discountPercent < 0 || discountPercent > 100))
        {
            return Error.Validation(
                "InvoiceLine.DiscountPercent",
                "La percentuale di sconto deve essere compresa tra 0 e 100.");
        }

        // Optional strings stay null when null and are trimmed otherwise.
        return new InvoiceLine(
            lineNumber, description.Trim(), quantity,
            unitOfMeasure?.Trim(), unitPrice, vatRate, vatNature?.Trim(), discountPercent);
    }

    /// <summary>
    /// LineTotal and VatAmount are left out because they follow from the listed inputs.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return LineNumber;
        yield return Description;
        yield return Quantity;
        yield return UnitOfMeasure;
        yield return UnitPrice;
        yield return VatRate;
        yield return VatNature;
        yield return DiscountPercent;
    }
}
