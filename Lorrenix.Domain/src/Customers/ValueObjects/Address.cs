/*
 * Holds an immutable postal address whose factory trims every part and returns Validation errors
 * instead of throwing. Equality compares all seven fields, the address type included.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

public sealed class Address : ValueObject
{
    public AddressType Type { get; }
    public string Street { get; }
    public string StreetNumber { get; }
    public string City { get; }
    public string Province { get; }
    public string PostalCode { get; }
    public string Country { get; }

    private Address(
        AddressType type,
        string street,
        string streetNumber,
        string city,
        string province,
        string postalCode,
        string country)
    {
        Type = type;
        Street = street;
        StreetNumber = streetNumber;
        City = city;
        Province = province;
        PostalCode = postalCode;
        Country = country;
    }

    public static ErrorOr<Address> Create(
        AddressType type,
        string street,
        string streetNumber,
        string city,
        string province,
        string postalCode,
        string country = "IT")
    {
        // Street, city, postal code and country must be non-blank, and the checks run in that
        // order, so only the first failure is reported. Street number and province are not
        // checked.
        if (string.IsNullOrWhiteSpace(street))
            return Error.Validation("Address.Street", "La via non può essere vuota.");
        if (string.IsNullOrWhiteSpace(city))
            return Error.Validation("Address.City", "La città non può essere vuota.");
        if (string.IsNullOrWhiteSpace(postalCode))
            return Error.Validation("Address.PostalCode", "Il CAP non può essere vuoto.");
        if (string.IsNullOrWhiteSpace(country))
            return Error.Validation("Address.Country", "Il paese non può essere vuoto.");

        // Country is also upper-cased, so "it" and " IT " are both stored as "IT".
        return new Address(
            type,
            street.Trim(),
            streetNumber.Trim(),
            city.Trim(),
            province.Trim(),
            postalCode.Trim(),
            country.Trim().ToUpperInvariant());
    }

    /// <summary>
    /// Joins the parts as "street number, postal code city (province), country"; empty parts leave
    /// their separators in place.
    /// </summary>
    public string FullAddress =>
        $"{Street} {StreetNumber}, {PostalCode} {City} ({Province}), {Country}";

    protected override IEnumerable<object> GetEqualityComponents()
    {
        // Type is part of equality, so the same place stored under two address types gives two
        // different values.
        yield return Type;
        yield return Street;
        yield return StreetNumber;
        yield return City;
        yield return Province;
        yield return PostalCode;
        yield return Country;
    }

    public override string ToString() => FullAddress;
}
