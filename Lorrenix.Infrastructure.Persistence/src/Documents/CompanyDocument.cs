/*
 * Plain data shapes for a stored company, with no logic of their own. CompanyDocument is the root
 * and owns an optional SupplierInfoDocument plus lists of contacts, bank accounts and document
 * counters. All members have public getters and setters so a serializer can fill them. Any rule
 * about the values is kept by the code that maps these types to and from the domain.
 */
using Lorrenix.Domain.Companies;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored company in the master database, with its issuer data, contacts, bank accounts and
/// document counters.
/// </summary>
public class CompanyDocument
{
    /// <summary>
    /// null! only silences the nullable warning; the id stays null on a new instance until whoever
    /// creates or loads the document sets it.
    /// </summary>
    public CompanyId Id { get; set; } = null!;
    /// <summary>
    /// CloudId and CloudUpdatedAt are both nullable, so a company can be stored without any cloud
    /// value.
    /// </summary>
    public string? CloudId { get; set; }
    public DateTimeOffset? CloudUpdatedAt { get; set; }
    public SupplierInfoDocument? SupplierInfo { get; set; }
    public string? LogoUri { get; set; }
    public string? WebSite { get; set; }
    public string? DefaultSenderKey { get; set; }
    /// <summary>
    /// The three lists start empty rather than null, so code can enumerate them on a newly
    /// constructed document without a null check.
    /// </summary>
    public List<CompanyContactDocument> Contacts { get; set; } = new();
    public List<BankAccountDocument> BankAccounts { get; set; } = new();
    public List<DocumentCounterDocument> DocumentCounters { get; set; } = new();
}

public class SupplierInfoDocument
{
    public string? CountryCode { get; set; }
    public string? VatId { get; set; }
    public string? FiscalCode { get; set; }
    public string? CompanyName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? TaxRegime { get; set; }
    public string? Street { get; set; }
    public string? StreetNumber { get; set; }
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Province { get; set; }
    public string? Country { get; set; }
    public string? Phone { get; set; }
    public string? Fax { get; set; }
    public string? Email { get; set; }
    public string? AdminReference { get; set; }
    /// <summary>
    /// Plain bools default to false when a stored document omits them, while the nullable rates
    /// below stay null, which is distinct from a rate of 0.
    /// </summary>
    public bool ApplyStampByDefault { get; set; }
    public string? DefaultWithholdingType { get; set; }
    public decimal? DefaultWithholdingRate { get; set; }
    public string? DefaultWithholdingPaymentReason { get; set; }
    public string? DefaultRivalsaTipoCassa { get; set; }
    public decimal? DefaultRivalsaRate { get; set; }
    public decimal? DefaultRivalsaVatRate { get; set; }
    public bool DefaultRivalsaSubjectToWithholding { get; set; }
}

public class CompanyContactDocument
{
    public string? Type { get; set; }
    public string? Value { get; set; }
    public string? Label { get; set; }
}

public class BankAccountDocument
{
    public string? Iban { get; set; }
    public string? BankName { get; set; }
    public string? AccountHolder { get; set; }
    public string? Bic { get; set; }
}

public class DocumentCounterDocument
{
    /// <summary>
    /// LastNumber starts at 0 on a new counter; the pairing of Year and DocumentType is not checked
    /// for duplicates in this type.
    /// </summary>
    public int Year { get; set; }
    public string? DocumentType { get; set; }
    public int LastNumber { get; set; }
}
