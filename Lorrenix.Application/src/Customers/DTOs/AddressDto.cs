using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.DTOs;

/// <summary>Data transfer object for a customer address.</summary>
/// <param name="Type">The type of the address.</param>
/// <param name="Street">The street name.</param>
/// <param name="StreetNumber">The street/civic number.</param>
/// <param name="City">The city name.</param>
/// <param name="Province">The province abbreviation.</param>
/// <param name="PostalCode">The 5-digit postal code.</param>
/// <param name="Country">The country code.</param>
public sealed record AddressDto(
    AddressType Type,
    string Street,
    string StreetNumber,
    string City,
    string Province,
    string PostalCode,
    string Country);
