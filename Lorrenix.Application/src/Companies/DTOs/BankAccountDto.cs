/*
 * Sealed positional record carrying four bank account strings, compared by value.
 */
namespace Lorrenix.Application.Companies.DTOs;

public sealed record BankAccountDto(
    string Iban,
    string BankName,
    string AccountHolder,
    string Bic);
