/*
 * Sealed record pairing a contact's type, value and label, compared by value.
 */
namespace Lorrenix.Application.Companies.DTOs;

public sealed record CompanyContactDto(
    string Type,
    string Value,
    string Label);
