using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Dati di pagamento della fattura (blocco DatiPagamento).
/// </summary>
public sealed class PaymentInfo : ValueObject
{
    public PaymentMethod Method { get; }
    public DateOnly? DueDate { get; }
    public Money Amount { get; }

    /// <summary>IBAN del cedente per bonifico.</summary>
    public string? Iban { get; }

    /// <summary>Nome della banca associata all'IBAN.</summary>
    public string? BankName { get; }

    /// <summary>
    /// Data di effettivo pagamento, impostata quando la fattura viene registrata come pagata.
    /// Null finché non c'è riscontro di incasso.
    /// </summary>
    public DateOnly? PaidDate { get; }

    public string? PaymentDetails { get; }

    /// <summary>
    /// Numero o codice del registratore di cassa — opzionale.
    /// </summary>
    public string? CashRegister { get; }

    /// <summary>
    /// Derived only from PaidDate, so there is no separate paid flag to keep in step.
    /// </summary>
    public bool IsPaid => PaidDate.HasValue;

    private PaymentInfo(
        PaymentMethod method,
        DateOnly? dueDate,
        Money amount,
        string? iban,
        string? bankName,
        DateOnly? paidDate,
        string? paymentDetails,
        string? cashRegister)
    {
        Method = method;
        DueDate = dueDate;
        Amount = amount;
        Iban = iban;
        BankName = bankName;
        PaidDate = paidDate;
        PaymentDetails = paymentDetails;
        CashRegister = cashRegister;
    }

    public static ErrorOr<PaymentInfo> Create(
        PaymentMethod method,
        Money amount,
        DateOnly? dueDate = null,
        string? iban = null,
        string? bankName = null,
        DateOnly? paidDate = null,
        string? paymentDetails = null,
        string? cashRegister = null)
    {
        // Checked after Money's two-decimal rounding, so zero, negative amounts and something like
        // 0.004 are all rejected.
        if (amount.Amount <= 0)
        {
            return Error.Validation(
                "PaymentInfo.Amount",
                "L'importo del pagamento deve essere positivo.");
        }

        // The IBAN is trimmed and upper-cased. Other text is only trimmed.
        return new PaymentInfo(
            method, dueDate, amount,
            iban?.Trim().ToUpperInvariant(), bankName?.Trim(), paidDate,
            paymentDetails?.Trim(), cashRegister?.Trim());
    }

    /// <summary>
    /// IsPaid is left out because it follows from PaidDate.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Method;
        yield return DueDate;
        yield return Amount;
        yield return Iban;
        yield return BankName;
        yield return PaidDate;
        yield return PaymentDetails;
        yield return CashRegister;
    }
}
