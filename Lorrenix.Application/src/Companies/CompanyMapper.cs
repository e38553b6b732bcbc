/*
 * Builds a flat CompanyDto from a domain Company aggregate. Enum-typed values (tax regime, contact
 * type, document type) become strings via ToString. Supplier info maps to null when the company
 * has none. Contacts, bank accounts and document counters are each projected into new lists of
 * their own DTOs.
 */
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;

namespace Lorrenix.Application.Companies;

internal static class CompanyMapper
{
    internal static CompanyDto ToDto(Lorrenix.Domain.Companies.Company company)
    {
        var si = company.SupplierInfo;
        return new CompanyDto(
            company.Id.ToString(),
            company.CloudId,
            si is null ? null : new SupplierInfoDto(
                si.CountryCode, si.VatId, si.FiscalCode, si.CompanyName,
                si.FirstName, si.LastName, si.TaxRegime.ToString(), si.Street, si.StreetNumber,
                si.PostalCode, si.City, si.Province, si.Country, si.Phone,
                si.Fax, si.Email, si.AdminReference, si.ApplyStampByDefault,
                si.DefaultWithholdingType, si.DefaultWithholdingRate, si.DefaultWithholdingPaymentReason,
                si.DefaultRivalsaTipoCassa, si.DefaultRivalsaRate, si.DefaultRivalsaVatRate, si.DefaultRivalsaSubjectToWithholding),
            company.LogoUri,
            company.WebSite,
            company.DefaultSenderKey,
            company.Contacts.Select(c => new CompanyContactDto(c.Type.ToString(), c.Value, c.Label)).ToList(),
            company.BankAccounts.Select(b => new BankAccountDto(b.Iban, b.BankName, b.AccountHolder, b.Bic)).ToList(),
            company.DocumentCounters.Select(d => new DocumentCounterDto(d.Year, d.DocumentType.ToString(), d.LastNumber)).ToList());
    }
}
