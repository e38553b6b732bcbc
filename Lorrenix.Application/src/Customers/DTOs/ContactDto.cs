using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Application.Customers.DTOs;

/// <summary>Data transfer object for a customer contact detail.</summary>
/// <param name="Type">The type of the contact method.</param>
/// <param name="Value">The contact value (e.g., phone number or email).</param>
/// <param name="IsPrimary">Whether this is the primary contact method for its type.</param>
public sealed record ContactDto(
    ContactType Type,
    string Value,
    bool IsPrimary);
