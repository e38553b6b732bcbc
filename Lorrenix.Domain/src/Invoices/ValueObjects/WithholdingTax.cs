using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Ritenuta d'acconto dovuta dal committente all'Erario sui compensi corrisposti al cedente.
/// Blocco DatiRitenuta del tracciato SDI.
///
/// <b>Regole di calcolo:</b>
/// - Importo = Imponibile * Aliquota / 100, arrotondato a 2 decimali.
/// </summary>
public sealed class WithholdingTax : ValueObject
{
    /// <summary>Codice tipo ritenuta SdI.</summary>
    public WithholdingTaxType Type { get; }

    /// <summary>Imponibile su cui calcolare la ritenuta.</summary>
    public Money TaxableAmount { get; }

    /// <summary>Aliquota percentuale della ritenuta, es. 20.00 per ritenuta d'acconto ordinaria.
    /// </summary>
    public decimal Rate { get; }

    /// <summary>Ammontare della ritenuta da applicare a TaxableAmount, es, 20% di €4.620,00 =
    /// €924,00.</summary>
    public Money Amount { get; }

    /// <summary>Codice del motivo di pagamento. Per le ritenute sui liberi professionisti è la
    /// causale "A".</summary>
    public string? PaymentReason { get; }

    private WithholdingTax(
        WithholdingTaxType type,
        Money taxableAmount,
        decimal rate,
        string? paymentReason)
    {
        Type = type;
        TaxableAmount = taxableAmount;
        Rate = rate;
        // Rounded to two decimals, so 20% of 1234.56 is 246.912 and is stored as 246.91.
        Amount = taxableAmount.Multiply(rate / 100m);
        PaymentReason = paymentReason;
    }

    public static ErrorOr<WithholdingTax> Create(
        WithholdingTaxType type,
        Money taxableAmount,
        decimal rate,
        string? paymentReason = null)
    {
        // A zero rate is rejected, while 100 is allowed.
        if (rate <= 0 || rate > 100)
        {
            return Error.Validation(
                "WithholdingTax.Rate",
                "L'aliquota della ritenuta deve essere compresa tra 0 e 100 (escluso 0).");
        }

        // Checked on the rounded Money amount, so zero and negative bases fail.
        if (taxableAmount.Amount <= 0)
        {
            return Error.Validation(
                "WithholdingTax.TaxableAmount",
                "L'imponibile della ritenuta deve essere positivo.");
        }

        // The payment reason is trimmed and upper-cased, so "a" is stored as "A".
        return new WithholdingTax(type, taxableAmount, rate, paymentReason?.Trim().ToUpperInvariant());
    }

    /// <summary>
    /// Amount is left out because it is derived from TaxableAmount and Rate.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Type;
        yield return TaxableAmount;
        yield return Rate;
        yield return PaymentReason;
    }
}
