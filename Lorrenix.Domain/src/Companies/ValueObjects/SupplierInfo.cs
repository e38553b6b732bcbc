/*
 * Immutable supplier (issuer) record for a Company: tax identity, names, registered address,
 * contacts, and default stamp, withholding and rivalsa settings. Create checks the country code,
 * identity, name and address in that order and returns the first failure. It then trims the text
 * and fixes the casing: country code, fiscal code, province, country and rivalsa fund type in
 * upper case, email in lower case. Equality compares only the identity, tax regime and default
 * settings.
 */
using ErrorOr;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Companies.ValueObjects;

/// <summary>
/// Dati anagrafici del fornitore (emittente).
/// Un soggetto fiscalmente identificabile ha obbligatoriamente Partita IVA e/o Codice Fiscale.
/// </summary>
public sealed class SupplierInfo : ValueObject
{
    public string CountryCode { get; }
    /// <summary>
    /// Holds null when Create received a blank VAT ID, and the same goes for FiscalCode. Create
    /// ensures that at least one of the two is set.
    /// </summary>
    public string VatId { get; }
    public string FiscalCode { get; }
    public string? CompanyName { get; }
    public string? FirstName { get; }
    public string? LastName { get; }
    public TaxRegime TaxRegime { get; }

    // Indirizzo della sede
    public string Street { get; }
    public string? StreetNumber { get; }
    public string PostalCode { get; }
    public string City { get; }
    public string? Province { get; }   // sigla della provincia
    public string Country { get; }

    // Recapiti
    public string? Phone { get; }
    public string? Fax { get; }
    public string? Email { get; }

    // Dati amministrativi
    public string? AdminReference { get; }

    // Default stamp duty applicable to all invoices
    public bool ApplyStampByDefault { get; }

    // Ritenuta d'acconto default
    public string? DefaultWithholdingType { get; }
    public decimal? DefaultWithholdingRate { get; }
    public string? DefaultWithholdingPaymentReason { get; }

    // Rivalsa INPS / cassa previdenziale default
    public string? DefaultRivalsaTipoCassa { get; }
    public decimal? DefaultRivalsaRate { get; }
    public decimal? DefaultRivalsaVatRate { get; }
    /// <summary>
    /// Defaults to true in both Create and the constructor, unlike the other default flags, which
    /// default to false or null.
    /// </summary>
    public bool DefaultRivalsaSubjectToWithholding { get; }

    /// <summary>
    /// Private, so every instance passes through Create's checks and normalization; its defaults
    /// match Create's.
    /// </summary>
    private SupplierInfo(
        string countryCode,
        string vatId,
        string fiscalCode,
        string? companyName,
        string? firstName,
        string? lastName,
        TaxRegime taxRegime,
        string street,
        string? streetNumber,
        string postalCode,
        string city,
        string? province,
        string country,
        string? phone,
        string? fax,
        string? email,
        string? adminReference,
        bool applyStampByDefault = false,
        string? defaultWithholdingType = null,
        decimal? defaultWithholdingRate = null,
        string? defaultWithholdingPaymentReason = null,
        string? defaultRivalsaTipoCassa = null,
        decimal? defaultRivalsaRate = null,
        decimal? defaultRivalsaVatRate = null,
        bool defaultRivalsaSubjectToWithholding = true)
    {
        CountryCode = countryCode;
        VatId = vatId;
        FiscalCode = fiscalCode;
        CompanyName = companyName;
        FirstName = firstName;
        LastName = lastName;
        TaxRegime = taxRegime;
        Street = street;
        StreetNumber = streetNumber;
        PostalCode = postalCode;
        City = city;
        Province = province;
        Country = country;
        Phone = phone;
        Fax = fax;
        Email = email;
        AdminReference = adminReference;
        ApplyStampByDefault = applyStampByDefault;
        DefaultWithholdingType = defaultWithholdingType;
        DefaultWithholdingRate = defaultWithholdingRate;
        DefaultWithholdingPaymentReason = defaultWithholdingPaymentReason;
        DefaultRivalsaTipoCassa = defaultRivalsaTipoCassa;
        DefaultRivalsaRate = defaultRivalsaRate;
        DefaultRivalsaVatRate = defaultRivalsaVatRate;
        DefaultRivalsaSubjectToWithholding = defaultRivalsaSubjectToWithholding;
    }

    public static ErrorOr<SupplierInfo> Create(
        string countryCode,
        string vatId,
        string fiscalCode,
        string? companyName,
        string? firstName,
        string? lastName,
        TaxRegime taxRegime,
        string street,
        string? streetNumber,
        string postalCode,
        string city,
        string? province,
        string country,
        string? phone = null,
        string? fax = null,
        string? email = null,
        string? adminReference = null,
        bool applyStampByDefault = false,
        string? defaultWithholdingType = null,
        decimal? defaultWithholdingRate = null,
        string? defaultWithholdingPaymentReason = null,
        string? defaultRivalsaTipoCassa = null,
        decimal? defaultRivalsaRate = null,
        decimal? defaultRivalsaVatRate = null,
        bool defaultRivalsaSubjectToWithholding = true)
    {
        // The length is checked after trimming, so " it " passes and is stored as "IT"; any two
        // characters pass this check.
        if (string.IsNullOrWhiteSpace(countryCode) || countryCode.Trim().Length != 2)
            return Error.Validation("SupplierInfo.CountryCode", "Il codice paese deve essere di 2 caratteri (ISO 3166-1 alpha-2).");

        // Either identifier alone is enough: a supplier with only a fiscal code and a blank VAT ID
        // is accepted.
        var hasVat = !string.IsNullOrWhiteSpace(vatId);
        var hasCf = !string.IsNullOrWhiteSpace(fiscalCode);

        if (!hasVat && !hasCf)
            return Error.Validation("SupplierInfo.Identity", "Almeno uno tra Partita IVA e Codice Fiscale è obbligatorio.");

        var hasBusinessName = !string.IsNullOrWhiteSpace(companyName);
        // A person name needs both parts. A first name with a blank last name does not count, and
        // without a company name that returns the name error.
        var hasPersonName = !string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(lastName);

        if (!hasBusinessName && !hasPersonName)
            return Error.Validation("SupplierInfo.Name", "Specificare la ragione sociale oppure nome e cognome.");

        // Street, postal code, city and country must be non-blank, while street number and
        // province may be null.
        if (string.IsNullOrWhiteSpace(street))
            return Error.Validation("SupplierInfo.Street", "L'indirizzo della sede è obbligatorio.");
        if (string.IsNullOrWhiteSpace(postalCode))
            return Error.Validation("SupplierInfo.PostalCode", "Il CAP è obbligatorio.");
        if (string.IsNullOrWhiteSpace(city))
            return Error.Validation("SupplierInfo.City", "Il comune è obbligatorio.");
        if (string.IsNullOrWhiteSpace(country))
            return Error.Validation("SupplierInfo.Country", "La nazione è obbligatoria.");

        // Fields passed through ?.Trim() alone (street number, province, phone, fax, email, admin
        // reference) turn whitespace-only input into an empty string. Fields guarded by a blank
        // check become null instead.
        return new SupplierInfo(
            countryCode.Trim().ToUpperInvariant(),
            string.IsNullOrWhiteSpace(vatId) ? null! : vatId.Trim(),
            string.IsNullOrWhiteSpace(fiscalCode) ? null! : fiscalCode.Trim().ToUpperInvariant(),
            string.IsNullOrWhiteSpace(companyName) ? null : companyName.Trim(),
            string.IsNullOrWhiteSpace(firstName) ? null : firstName.Trim(),
            string.IsNullOrWhiteSpace(lastName) ? null : lastName.Trim(),
            taxRegime,
            street.Trim(),
            streetNumber?.Trim(),
            postalCode.Trim(),
            city.Trim(),
            province?.Trim().ToUpperInvariant(),
            country.Trim().ToUpperInvariant(),
            phone?.Trim(),
            fax?.Trim(),
            email?.Trim().ToLowerInvariant(),
            adminReference?.Trim(),
            applyStampByDefault,
            string.IsNullOrWhiteSpace(defaultWithholdingType) ? null : defaultWithholdingType.Trim(),
            defaultWithholdingRate,
            string.IsNullOrWhiteSpace(defaultWithholdingPaymentReason) ? null : defaultWithholdingPaymentReason.Trim(),
            string.IsNullOrWhiteSpace(defaultRivalsaTipoCassa) ? null : defaultRivalsaTipoCassa.Trim().ToUpperInvariant(),
            defaultRivalsaRate,
            defaultRivalsaVatRate,
            defaultRivalsaSubjectToWithholding);
    }

    /// <summary>
    /// Names, address and contact details are not compared, so two instances that differ only in
    /// street or email are equal. Only identity, tax regime and the default stamp, withholding and
    /// rivalsa settings decide equality.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return CountryCode;
        yield return VatId;
        yield return FiscalCode;
        yield return TaxRegime;
        yield return ApplyStampByDefault;
        yield return DefaultWithholdingType;
        yield return DefaultWithholdingRate;
        yield return DefaultWithholdingPaymentReason;
        yield return DefaultRivalsaTipoCassa;
        yield return DefaultRivalsaRate;
        yield return DefaultRivalsaVatRate;
        yield return DefaultRivalsaSubjectToWithholding;
    }
}
