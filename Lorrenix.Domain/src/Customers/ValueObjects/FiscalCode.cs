using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

/// <summary>
/// Holds a fiscal code, trimmed and upper-cased, whose only check is on its length.
/// </summary>
public sealed class FiscalCode : ValueObject
{
    public string Value { get; }

    private FiscalCode(string value)
    {
        Value = value;
    }

    public static ErrorOr<FiscalCode> Create(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return Error.Validation("FiscalCode.Empty", "Il codice fiscale non può essere vuoto.");

        var normalized = value.Trim().ToUpperInvariant();

        // Only the length is checked: 16 or 11 characters. The characters themselves are not
        // checked, so 11 letters also pass.
        if (normalized.Length != 16 && normalized.Length != 11)
            return Error.Validation(
                "FiscalCode.InvalidLength",
                "Il codice fiscale deve essere di 16 caratteri (persona fisica) o 11 cifre (soggetto giuridico).");

        return new FiscalCode(normalized);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Value;
    }

    public override string ToString() => Value;
}
