using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Riepilogo IVA per aliquota. Blocco 2.2.2 del tracciato SDI.
/// Costruito sommando l'imponibile delle righe che condividono aliquota e natura;
/// l'imposta è calcolata sull'imponibile aggregato.
/// </summary>
public sealed class VatSummary : ValueObject
{
    /// <summary>Percentuale IVA (es: 22.00).</summary>
    public decimal VatRate { get; }

    /// <summary>
    /// Codice Natura dell'operazione, per le aliquote pari a zero.
    /// </summary>
    public string? VatNature { get; }

    /// <summary>Imponibile aggregato per questa aliquota.</summary>
    public Money TaxableAmount { get; }

    /// <summary>Imposta aggregata per questa aliquota.</summary>
    public Money VatAmount { get; }

    private VatSummary(decimal vatRate, string? vatNature, Money taxableAmount, Money vatAmount)
    {
        VatRate = vatRate;
        VatNature = vatNature;
        TaxableAmount = taxableAmount;
        VatAmount = vatAmount;
    }

    internal static VatSummary From(decimal vatRate, string? vatNature, IEnumerable<InvoiceLine> lines)
    {
        // The sum starts from Money.Zero() in EUR, so a line in another currency throws in Add. An
        // empty sequence gives zero totals.
        var taxable = lines.Aggregate(Money.Zero(), (acc, l) => acc.Add(l.LineTotal));
        // VAT on the summed base can differ from the sum of line VAT: three lines of 0.07 at 22%
        // give 0.05 here but 0.06 line by line.
        var vat = taxable.Multiply(vatRate / 100m);
        return new VatSummary(vatRate, vatNature, taxable, vat);
    }

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return VatRate;
        yield return VatNature;
        yield return TaxableAmount;
        yield return VatAmount;
    }
}
