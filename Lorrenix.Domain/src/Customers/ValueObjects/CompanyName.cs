/*
 * Wraps a company's legal name, which must be non-blank and is stored trimmed; equality and
 * ToString use that name.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

public sealed class CompanyName : ValueObject
{
    public string Name { get; }

    private CompanyName(string name)
    {
        Name = name;
    }

    public static ErrorOr<CompanyName> Create(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("CompanyName.Name", "La ragione sociale non può essere vuota.");

        return new CompanyName(name.Trim());
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Name;
    }

    public override string ToString() => Name;
}
