using ErrorOr;
using Lorrenix.Domain.Customers.ValueObjects;
using Synaptrix;

namespace Lorrenix.Application.Customers.Commands;

/// <summary>Command to add a new address to a customer.</summary>
/// <param name="CustomerId">The ULID string of the customer.</param>
/// <param name="AddressType">The category of the address.</param>
/// <param name="Street">The street name.</param>
/// <param name="StreetNumber">The street/civic number.</param>
/// <param name="City">The city name.</param>
/// <param name="Province">The 2-letter province abbreviation.</param>
/// <param name="PostalCode">The 5-digit postal code.</param>
/// <param name="Country">The ISO 3166-1 alpha-2 country code. Defaults to "IT".</param>
public sealed record AddAddressCommand(
    string CustomerId,
    AddressType AddressType,
    string Street,
    string StreetNumber,
    string City,
    string Province,
    string PostalCode,
    string Country = "IT") : IRequest<ErrorOr<Success>>;
