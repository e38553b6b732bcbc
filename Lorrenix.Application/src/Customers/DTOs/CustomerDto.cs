/*
 * Read model the customer queries return: the id travels as a string, and sections a customer may
 * lack are nullable.
 */
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Customers.DTOs;

public sealed record CustomerDto(
    string Id,
    CustomerType Type,
    bool IsSupplier,
    string DisplayName,
    PersonNameDto? PersonName,
    BirthInfoDto? BirthInfo,
    string? CompanyName,
    BillingInfoDto? BillingInfo,
    List<AddressDto> Addresses,
    List<ContactDto> Contacts
);
