using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

/// <summary>
/// Holds one contact entry, with its kind, its trimmed non-blank value and a primary flag. Create
/// returns a Validation error for blank values.
/// </summary>
public sealed class Contact : ValueObject
{
    public ContactType Type { get; }
    public string Value { get; }
    public bool IsPrimary { get; }

    private Contact(ContactType type, string value, bool isPrimary)
    {
        Type = type;
        Value = value;
        IsPrimary = isPrimary;
    }

    public static ErrorOr<Contact> Create(ContactType type, string value, bool isPrimary = false)
    {
        if (string.IsNullOrWhiteSpace(value))
            return Error.Validation("Contact.Value", "Il valore del contatto non può essere vuoto.");

        return new Contact(type, value.Trim(), isPrimary);
    }

    /// <summary>
    /// IsPrimary is left out of the equality components, so two contacts that differ only in that
    /// flag give the same components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Type;
        yield return Value;
    }

    public override string ToString() => $"{Type}: {Value}";
}
