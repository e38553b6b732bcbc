using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Valore monetario: importo + valuta. L'importo è arrotondato a 2 decimali
/// alla costruzione e a ogni moltiplicazione.
/// </summary>
public sealed class Money : ValueObject
{
    /// <summary>Importo in unità valuta con massimo 2 decimali significativi.</summary>
    public decimal Amount { get; }

    /// <summary>Codice ISO 4217 a 3 lettere. Tipicamente "EUR".</summary>
    public string Currency { get; }

    private Money(decimal amount, string currency)
    {
        Amount = amount;
        Currency = currency;
    }

    public static ErrorOr<Money> Create(decimal amount, string currency = "EUR")
    {
        // Only the length is checked, so any three non-blank characters are accepted and then
        // upper-cased.
        if (string.IsNullOrWhiteSpace(currency) || currency.Length != 3)
        {
            return Error.Validation(
                "Money.Currency",
                "La valuta deve essere un codice ISO 4217 di 3 lettere.");
        }

        // decimal.Round defaults to banker's rounding, so 2.345 becomes 2.34 and 2.355 becomes
        // 2.36.
        return new Money(decimal.Round(amount, 2), currency.ToUpperInvariant());
    }

    /// <summary>
    /// Factory privilegiata per costruire un importo partendo da un valore già validato
    /// senza restituire un <see cref="ErrorOr"/>.
    /// </summary>
    public static Money Of(decimal amount, string currency = "EUR") => new(decimal.Round(amount, 2), currency.ToUpperInvariant());

    public static Money Zero(string currency = "EUR") => new(0.00m, currency.ToUpperInvariant());

    /// <summary>
    /// No rounding is needed here because both operands already hold at most two decimals.
    /// </summary>
    public Money Add(Money other)
    {
        EnsureSameCurrency(other);
        return new Money(Amount + other.Amount, Currency);
    }

    public Money Subtract(Money other)
    {
        EnsureSameCurrency(other);
        return new Money(Amount - other.Amount, Currency);
    }

    /// <summary>
    /// Rounds on every call, so chained multiplications round at each step.
    /// </summary>
    public Money Multiply(decimal factor) =>
        new(decimal.Round(Amount * factor, 2), Currency);

    private void EnsureSameCurrency(Money other)
    {
        // Mixed currencies throw rather than return an error.
        if (Currency != other.Currency)
        {
            throw new InvalidOperationException(
                $"Impossibile operare su importi con valute diverse ({Currency} vs {other.Currency}).");
        }
    }

    /// <summary>
    /// Decimal equality ignores scale, so 1.5 and 1.50 compare equal.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Amount;
        yield return Currency;
    }

    public override string ToString() => $"{Amount:F2} {Currency}";
}
