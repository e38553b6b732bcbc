using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

/// <summary>
/// Splits a VAT number into a two-character country code and the number itself. Value joins the two
/// without a separator.
/// </summary>
public sealed class VatNumber : ValueObject
{
    public string CountryCode { get; }
    public string Number { get; }

    public string Value => CountryCode + Number;

    private VatNumber(string countryCode, string number)
    {
        CountryCode = countryCode;
        Number = number;
    }

    public static ErrorOr<VatNumber> Create(string countryCode, string number)
    {
        if (string.IsNullOrWhiteSpace(countryCode))
            return Error.Validation("VatNumber.CountryCode", "Il codice paese non può essere vuoto.");
        if (string.IsNullOrWhiteSpace(number))
            return Error.Validation("VatNumber.Number", "Il numero di partita IVA non può essere vuoto.");

        var normalizedCountry = countryCode.Trim().ToUpperInvariant();

        // The length is checked after trimming and upper-casing, so " it " passes as "IT", while
        // "ITA" fails.
        if (normalizedCountry.Length != 2)
            return Error.Validation("VatNumber.CountryCodeLength", "Il codice paese deve essere di 2 caratteri.");

        // The number is only trimmed and its format is never checked. For example, (" it ", " 123
        // ") gives Value "IT123".
        return new VatNumber(normalizedCountry, number.Trim());
    }

    /// <summary>
    /// Fixes the country to "IT", so only the number's non-blank check can fail.
    /// </summary>
    public static ErrorOr<VatNumber> CreateItalian(string number) =>
        Create("IT", number);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return CountryCode;
        yield return Number;
    }

    public override string ToString() => Value;
}
