/*
 * Contact value object holding a type, a trimmed value and an optional label. Company uses its
 * equality to reject duplicates and to find the contact to remove.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Companies.ValueObjects;

public sealed class CompanyContact : ValueObject
{
    public CompanyContactType Type  { get; }
    public string Value              { get; }
    public string? Label             { get; }

    private CompanyContact(CompanyContactType type, string value, string? label)
    {
        Type  = type;
        Value = value;
        Label = label;
    }

    public static ErrorOr<CompanyContact> Create(CompanyContactType type, string value, string? label = null)
    {
        if (string.IsNullOrWhiteSpace(value))
            return Error.Validation("CompanyContact.Value", "Il valore del contatto non può essere vuoto.");

        return new CompanyContact(type, value.Trim(), label?.Trim());
    }

    /// <summary>
    /// The label is left out, so contacts with the same type and value but different labels are
    /// equal, and RemoveContact removes either one.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents() { yield return Type; yield return Value; }
}
