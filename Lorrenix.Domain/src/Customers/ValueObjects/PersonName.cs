/*
 * Holds a person's first and last name, each required to be non-blank and stored trimmed.
 * FullName, equality and ToString are all built from these two parts.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

public sealed class PersonName : ValueObject
{
    public string FirstName { get; }
    public string LastName { get; }

    private PersonName(string firstName, string lastName)
    {
        FirstName = firstName;
        LastName = lastName;
    }

    public static ErrorOr<PersonName> Create(string firstName, string lastName)
    {
        if (string.IsNullOrWhiteSpace(firstName))
            return Error.Validation("PersonName.FirstName", "Il nome non può essere vuoto.");
        if (string.IsNullOrWhiteSpace(lastName))
            return Error.Validation("PersonName.LastName", "Il cognome non può essere vuoto.");

        // Trimming happens after validation, so " Anna " is stored as "Anna".
        return new PersonName(firstName.Trim(), lastName.Trim());
    }

    /// <summary>
    /// The first name comes first, separated by a single space.
    /// </summary>
    public string FullName => $"{FirstName} {LastName}";

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return FirstName;
        yield return LastName;
    }

    public override string ToString() => FullName;
}
