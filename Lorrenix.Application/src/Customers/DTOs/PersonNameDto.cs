/*
 * Carries a person's first and last name inside CustomerDto.
 */
namespace Lorrenix.Application.Customers.DTOs;

public sealed record PersonNameDto(
    string FirstName,
    string LastName
);
