/*
 * Converts a Company with its supplier info, contacts, bank accounts and per-year document
 * counters into a nested document and back. Outgoing, enums become names and collections are
 * copied into new lists. Incoming, an empty company is created and each part is then checked
 * through its value-object factory or an enum name parse and applied in turn. The first failure is
 * returned as an ErrorOr error instead of being thrown.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class CompanyDocumentMapper
{
    /// <summary>
    /// A missing SupplierInfo stays null rather than becoming an empty document.
    /// </summary>
    internal static CompanyDocument ToDocument(Company company) => new()
    {
        Id = company.Id,
        CloudId = company.CloudId,
        CloudUpdatedAt = company.CloudUpdatedAt,
        SupplierInfo = company.SupplierInfo is { } s ? MapSupplierInfo(s) : null,
        LogoUri = company.LogoUri,
        WebSite = company.WebSite,
        DefaultSenderKey = company.DefaultSenderKey,
        Contacts = company.Contacts.Select(MapContact).ToList(),
        BankAccounts = company.BankAccounts.Select(MapBankAccount).ToList(),
        DocumentCounters = company.DocumentCounters.Select(MapCounter).ToList()
    };

    private static SupplierInfoDocument MapSupplierInfo(SupplierInfo s) => new()
    {
        CountryCode = s.CountryCode,
        VatId = s.VatId,
        FiscalCode = s.FiscalCode,
        CompanyName = s.CompanyName,
        FirstName = s.FirstName,
        LastName = s.LastName,
        TaxRegime = s.TaxRegime.ToString(),
        Street = s.Street,
        StreetNumber = s.StreetNumber,
        PostalCode = s.PostalCode,
        City = s.City,
        Province = s.Province,
        Country = s.Country,
        Phone = s.Phone,
        Fax = s.Fax,
        Email = s.Email,
        AdminReference = s.AdminReference,
        ApplyStampByDefault = s.ApplyStampByDefault,
        DefaultWithholdingType = s.DefaultWithholdingType,
        DefaultWithholdingRate = s.DefaultWithholdingRate,
        DefaultWithholdingPaymentReason = s.DefaultWithholdingPaymentReason,
        DefaultRivalsaTipoCassa = s.DefaultRivalsaTipoCassa,
        DefaultRivalsaRate = s.DefaultRivalsaRate,
        DefaultRivalsaVatRate = s.DefaultRivalsaVatRate,
        DefaultRivalsaSubjectToWithholding = s.DefaultRivalsaSubjectToWithholding
    };

    private static CompanyContactDocument MapContact(CompanyContact c) => new()
    {
        Type = c.Type.ToString(),
        Value = c.Value,
        Label = c.Label
    };

    private static BankAccountDocument MapBankAccount(BankAccount b) => new()
    {
        Iban = b.Iban,
        BankName = b.BankName,
        AccountHolder = b.AccountHolder,
        Bic = b.Bic
    };

    private static DocumentCounterDocument MapCounter(DocumentCounter c) => new()
    {
        Year = c.Year,
        DocumentType = c.DocumentType.ToString(),
        LastNumber = c.LastNumber
    };

    /// <summary>
    /// The method stops at the first failing part, and the partly built company is discarded. For
    /// example, a contact of type "Foo" returns Company.InvalidContactType, and the bank accounts
    /// and counters are never read.
    /// </summary>
    internal static ErrorOr<Company> ToDomain(CompanyDocument doc)
    {
        var company = Company.Create(doc.Id);

        // The cloud fields are set directly and bypass any factory validation.
        company.CloudId = doc.CloudId;
        company.CloudUpdatedAt = doc.CloudUpdatedAt;

        if (doc.SupplierInfo is { } si)
        {
            // An unknown regime name returns Company.InvalidTaxRegime before SupplierInfo.Create
            // is tried.
            if (!Enum.TryParse<TaxRegime>(si.TaxRegime, out var taxRegime))
                return Error.Failure("Company.InvalidTaxRegime", "Regime fiscale non riconosciuto: " + si.TaxRegime);

            var supplierResult = SupplierInfo.Create(
                si.CountryCode, si.VatId, si.FiscalCode, si.CompanyName,
                si.FirstName, si.LastName, taxRegime, si.Street, si.StreetNumber,
                si.PostalCode, si.City, si.Province, si.Country,
                si.Phone, si.Fax, si.Email, si.AdminReference, si.ApplyStampByDefault,
                si.DefaultWithholdingType, si.DefaultWithholdingRate,
                si.DefaultWithholdingPaymentReason,
                si.DefaultRivalsaTipoCassa, si.DefaultRivalsaRate, si.DefaultRivalsaVatRate,
                si.DefaultRivalsaSubjectToWithholding);

            // Only the first of any SupplierInfo validation errors is returned.
            if (supplierResult.IsError)
                return supplierResult.Errors.First();

            company.UpdateSupplierInfo(supplierResult.Value);
        }

        // Logo, website and sender key are passed as stored, nulls included.
        company.UpdateLogo(doc.LogoUri);
        company.UpdateWebSite(doc.WebSite);
        company.UpdateDefaultSenderKey(doc.DefaultSenderKey);

        // Contacts are added in stored order. Each must pass both the type name parse and
        // CompanyContact.Create.
        foreach (var cd in doc.Contacts)
        {
            if (!Enum.TryParse<CompanyContactType>(cd.Type, out var contactType))
                return Error.Failure("Company.InvalidContactType", "Tipo contatto non riconosciuto: " + cd.Type);

            var contactResult = CompanyContact.Create(contactType, cd.Value, cd.Label);
            if (contactResult.IsError)
                return contactResult.Errors.First();

            company.AddContact(contactResult.Value);
        }

        foreach (var bd in doc.BankAccounts)
        {
            // Each bank account is revalidated by BankAccount.Create on load, so a stored account
            // that no longer passes fails the whole company.
            var bankResult = BankAccount.Create(bd.Iban, bd.BankName, bd.AccountHolder, bd.Bic);
            if (bankResult.IsError)
                return bankResult.Errors.First();

            company.AddBankAccount(bankResult.Value);
        }

        foreach (var cd in doc.DocumentCounters)
        {
            // An unknown document type returns Company.InvalidDocumentType and skips the remaining
            // counters.
            if (!Enum.TryParse<InvoiceType>(cd.DocumentType, out var docType))
                return Error.Failure("Company.InvalidDocumentType", "Tipo documento non riconosciuto: " + cd.DocumentType);

            // Counters are restored through SetDocumentCounter with the stored value, not rebuilt
            // from issued documents.
            company.SetDocumentCounter(cd.Year, docType, cd.LastNumber);
        }

        // The Company converts implicitly to a successful ErrorOr result.
        return company;
    }
}
