/*
 * Turns a domain Customer into the CustomerDto returned by the customer queries. The id becomes a
 * string, value objects become nested DTOs or plain strings, and the address and contact
 * collections are copied into new lists.
 */
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Customers;

internal static class CustomerMapper
{
    /// <summary>
    /// Each optional part of the customer maps to null when it is absent, rather than to an empty
    /// DTO. So do the fiscal code and VAT number inside the billing info.
    /// </summary>
    internal static CustomerDto ToDto(Customer customer) => new(
        Id: customer.Id.ToString(),
        Type: customer.Type,
        IsSupplier: customer.IsSupplier,
        DisplayName: customer.DisplayName,
        PersonName: customer.PersonName is { } pn
            ? new PersonNameDto(pn.FirstName, pn.LastName)
            : null,
        BirthInfo: customer.BirthInfo is { } bi
            ? new BirthInfoDto(bi.Gender, bi.DateOfBirth, bi.PlaceOfBirth, bi.BelfioreCode)
            : null,
        CompanyName: customer.CompanyName?.Name,
        BillingInfo: customer.BillingInfo is { } b
            ? new BillingInfoDto(b.FiscalCode?.Value, b.VatNumber?.Value, b.SdiCode, b.PecAddress)
            : null,
        Addresses: [.. customer.Addresses.Select(a => new AddressDto(
            a.Type, a.Street, a.StreetNumber, a.City, a.Province, a.PostalCode, a.Country))],
        Contacts: [.. customer.Contacts.Select(c => new ContactDto(c.Type, c.Value, c.IsPrimary))]
    );
}
