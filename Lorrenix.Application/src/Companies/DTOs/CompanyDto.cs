/*
 * Immutable read-side shape of a company, carrying its contacts, bank accounts and document
 * counters as read-only lists for query results.
 */
using Lorrenix.Domain.Companies;

namespace Lorrenix.Application.Companies.DTOs;

public sealed record CompanyDto(
    string Id,
    string CloudId,
    SupplierInfoDto SupplierInfo,
    string? LogoUri,
    string? WebSite,
    string? DefaultSenderKey,
    IReadOnlyList<CompanyContactDto> Contacts,
    IReadOnlyList<BankAccountDto> BankAccounts,
    IReadOnlyList<DocumentCounterDto> DocumentCounters);
