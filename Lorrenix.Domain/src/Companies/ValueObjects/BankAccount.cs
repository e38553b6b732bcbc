/*
 * Bank account value object. Create validates and normalizes the IBAN and trims the optional
 * details, and equality rests on the IBAN alone.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Companies.ValueObjects;

public sealed class BankAccount : ValueObject
{
    public string Iban { get; }
    public string? BankName { get; }
    public string? AccountHolder { get; }
    public string? Bic { get; }

    private BankAccount(string iban, string? bankName, string? accountHolder, string? bic)
    {
        Iban          = iban;
        BankName      = bankName;
        AccountHolder = accountHolder;
        Bic           = bic;
    }

    public static ErrorOr<BankAccount> Create(string iban, string? bankName = null, string? accountHolder = null, string? bic = null)
    {
        if (string.IsNullOrWhiteSpace(iban))
            return Error.Validation("BankAccount.Iban", "L'IBAN non può essere vuoto.");

        // Only spaces are removed before uppercasing, so a 27-character IBAN typed in spaced
        // groups of four is stored as 27 uppercase characters; tabs or dashes stay and are counted
        // in the length check.
        var cleaned = iban.Replace(" ", "").ToUpperInvariant();
        if (cleaned.Length < 15 || cleaned.Length > 34)
            return Error.Validation("BankAccount.Iban", "La lunghezza dell'IBAN non è valida (15-34 caratteri).");

        return new BankAccount(cleaned, bankName?.Trim(), accountHolder?.Trim(), bic?.Trim().ToUpperInvariant());
    }

    protected override IEnumerable<object> GetEqualityComponents() { yield return Iban; }
}
