using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Rivalsa / contributo cassa previdenziale (blocco DatiCassaPrevidenziale).
/// La rivalsa è l'ammontare che il cedente/prestatore iscritto a una cassa previdenziale
/// addebita in fattura al committente.
///
/// <b>Regole di calcolo:</b>
/// - Importo rivalsa = TaxableBase × Rate / 100.
/// - IVA sulla rivalsa = Importo × VatRate / 100.
/// </summary>
public sealed class Rivalsa : ValueObject
{
    /// <summary>
    /// Codice tipo cassa previdenziale SdI (es. "TC01"), normalizzato in maiuscolo.
    /// </summary>
    public string TipoCassa { get; }

    /// <summary>
    /// Aliquota rivalsa in percentuale (es. 4.00).
    /// </summary>
    public decimal Rate { get; }

    /// <summary>
    /// Base imponibile su cui si calcola la rivalsa.
    /// </summary>
    public Money TaxableBase { get; }

    /// <summary>
    /// Importo rivalsa calcolato come Imponibile Rivalsa * Rate / 100.
    /// </summary>
    public Money Amount { get; }

    /// <summary>
    /// Aliquota IVA applicata alla rivalsa, di solito uguale a quella del documento.
    /// </summary>
    public decimal VatRate { get; }

    /// <summary>
    /// IVA dovuta sulla rivalsa: Amount * VatRate / 100.
    /// </summary>
    public Money VatAmount { get; }

    /// <summary>
    /// Se true, la rivalsa è soggetta a ritenuta d'acconto.
    /// </summary>
    public bool SubjectToWithholding { get; }

    private Rivalsa(
        string tipoCassa,
        decimal rate,
        Money taxableBase,
        decimal vatRate,
        bool subjectToWithholding)
    {
        TipoCassa = tipoCassa;
        Rate = rate;
        TaxableBase = taxableBase;
        // Rounded to two decimals, so 4% of 1000.00 gives 40.00.
        Amount = taxableBase.Multiply(rate / 100m);
        VatRate = vatRate;
        // Computed from the rounded Amount, so rounding happens twice: 40.00 at 22% gives 8.80.
        VatAmount = Amount.Multiply(vatRate / 100m);
        SubjectToWithholding = subjectToWithholding;
    }

    public static ErrorOr<Rivalsa> Create(
        string tipoCassa,
        decimal rate,
        Money taxableBase,
        decimal vatRate,
        bool subjectToWithholding)
    {
        if (string.IsNullOrWhiteSpace(tipoCassa))
        {
            return Error.Validation("Rivalsa.TipoCassa", "Il codice cassa previdenziale è obbligatorio.");
        }

        // A zero rate is rejected, while 100 is allowed.
        if (rate <= 0 || rate > 100)
        {
            return Error.Validation("Rivalsa.Rate", "L'aliquota rivalsa deve essere compresa tra 0 e 100 (escluso 0).");
        }

        // The base must be positive after Money's two-decimal rounding.
        if (taxableBase.Amount <= 0)
        {
            return Error.Validation("Rivalsa.TaxableBase", "La base imponibile rivalsa deve essere positiva.");
        }

        if (vatRate < 0 || vatRate > 100)
        {
            return Error.Validation("Rivalsa.VatRate", "L'aliquota IVA deve essere compresa tra 0 e 100.");
        }

        // Only TipoCassa is normalised, and its value is not matched against any code list.
        return new Rivalsa(tipoCassa.Trim().ToUpperInvariant(), rate, taxableBase, vatRate, subjectToWithholding);
    }

    /// <summary>
    /// Amount and VatAmount are left out because they follow from Rate, TaxableBase and VatRate.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return TipoCassa;
        yield return Rate;
        yield return TaxableBase;
        yield return VatRate;
        yield return SubjectToWithholding;
    }
}
