using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Snapshot immutabile di un soggetto (cedente o cliente) alla data di emissione.
/// Le informazioni anagrafiche possono cambiare successivamente, ma una fattura già
/// inviata deve mantenere i dati originali a fini fiscali e di tracciabilità.
/// </summary>
public sealed class PartySnapshot : ValueObject
{
    /// <summary>Codice paese ISO 3166-1 alpha-2 (es. "IT").</summary>
    public string CountryCode { get; }

    /// <summary>Partita IVA, senza prefisso paese. Null se solo CF.</summary>
    public string? VatId { get; }

    /// <summary>Codice fiscale. Null se non disponibile (es. soggetti esteri).</summary>
    public string? FiscalCode { get; }

    /// <summary>Denominazione aziendale per persone giuridiche/professionisti.</summary>
    public string? CompanyName { get; }

    /// <summary>Nome della persona fisica (se CompanyName è null).</summary>
    public string? FirstName { get; }

    /// <summary>Cognome della persona fisica (se CompanyName è null).</summary>
    public string? LastName { get; }

    /// <summary>
    /// Regime fiscale effettivo, se noto.
    /// </summary>
    public TaxRegime? TaxRegime { get; }

    /// <summary>Indirizzo — via.</summary>
    public string Street { get; }

    /// <summary>Numero civico, separato dalla Street per normalizzazione.</summary>
    public string? StreetNumber { get; }

    /// <summary>Codice postale (5 caratteri per Italia).</summary>
    public string PostalCode { get; }

    /// <summary>Comune o localita.</summary>
    public string City { get; }

    /// <summary>Provincia a 2 lettere (es. "RM").</summary>
    public string? Province { get; }

    /// <summary>Codice ISO 3166-1 alpha-2 del paese di stabilimento.</summary>
    public string AddressCountry { get; }

    /// <summary>Indirizzo email. Opzionale (privacy-sensitive).</summary>
    public string? Email { get; }

    /// <summary>
    /// Canale di recapito SdI: codice destinatario SdI (7 caratteri alfanumerici).
    /// Se null/vuoto, usa PEC. Decisione D-015.
    /// </summary>
    public string? SdiCode { get; }

    /// <summary>
    /// Canale di recapito SdI: indirizzo PEC.
    /// Se null/vuoto, usa codice destinatario SdI. Decisione D-015.
    /// </summary>
    public string? PecAddress { get; }

    /// <summary>
    /// Reached only through Create, so every instance has passed its checks.
    /// </summary>
    private PartySnapshot(
        string countryCode,
        string? vatId,
        string? fiscalCode,
        string? companyName,
        string? firstName,
        string? lastName,
        TaxRegime? taxRegime,
        string street,
        string? streetNumber,
        string postalCode,
        string city,
        string? province,
        string addressCountry,
        string? email = null,
        string? sdiCode = null,
        string? pecAddress = null)
    {
        CountryCode = countryCode;
        VatId = vatId;
        FiscalCode = fiscalCode;
        // AsPseudonymized keeps the null pattern of CompanyName, FirstName and LastName, so a
        // pseudonymised copy stays a company or a person as before.
        CompanyName = companyName;
        FirstName = firstName;
        LastName = lastName;
        TaxRegime = taxRegime;
        // AsPseudonymized sets Street and City to "—" and PostalCode to "00000", so the non-blank
        // checks in Create still pass.
        Street = street;
        StreetNumber = streetNumber;
        PostalCode = postalCode;
        City = city;
        Province = province;
        AddressCountry = addressCountry;
        Email = email;
        // SdiCode and PecAddress are both optional here, and Create requires neither.
        SdiCode = sdiCode;
        PecAddress = pecAddress;
    }

    /// <summary>
    /// AsPseudonymized builds its result through this method, so its placeholder values must keep
    /// passing the required-field checks below.
    /// </summary>
    public static ErrorOr<PartySnapshot> Create(
        string countryCode,
        string? vatId,
        string? fiscalCode,
        string? companyName,
        string? firstName,
        string? lastName,
        TaxRegime? taxRegime,
        string street,
        string? streetNumber,
        string postalCode,
        string city,
        string? province,
        string addressCountry = "IT",
        string? email = null,
        string? sdiCode = null,
        string? pecAddress = null)
    {
        // The length is checked before trimming, so " IT" is rejected. The stored code is
        // upper-cased.
        if (string.IsNullOrWhiteSpace(countryCode) || countryCode.Length != 2)
        {
            return Error.Validation(
                "PartySnapshot.CountryCode",
                "Il codice paese deve essere di 2 caratteri (ISO 3166-1 alpha-2).");
        }

        // Either identifier alone is enough, and both may be present.
        if (string.IsNullOrWhiteSpace(vatId) && string.IsNullOrWhiteSpace(fiscalCode))
        {
            return Error.Validation(
                "PartySnapshot.Identification",
                "Almeno un identificativo fiscale (Partita IVA o Codice Fiscale) è obbligatorio.");
        }

        // A company name alone is enough. Without one, both first and last name are required, and
        // one of them alone fails.
        if (string.IsNullOrWhiteSpace(companyName) &&
            (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName)))
        {
            return Error.Validation(
                "PartySnapshot.Name",
                "Specificare la denominazione (per aziende/professionisti) oppure nome e cognome (per persone fisiche).");
        }

        if (string.IsNullOrWhiteSpace(street))
        {
            return Error.Validation("PartySnapshot.Street", "L'indirizzo della sede è obbligatorio.");
        }

        if (string.IsNullOrWhiteSpace(postalCode))
        {
            return Error.Validation("PartySnapshot.PostalCode", "Il CAP è obbligatorio.");
        }

        if (string.IsNullOrWhiteSpace(city))
        {
            return Error.Validation("PartySnapshot.City", "Il comune è obbligatorio.");
        }

        // This step only normalises: codes and the fiscal code are upper-cased, email and PEC
        // lower-cased, and other text trimmed. No format checks run beyond the ones above.
        return new PartySnapshot(
            countryCode.Trim().ToUpperInvariant(),
            vatId?.Trim(),
            fiscalCode?.Trim().ToUpperInvariant(),
            string.IsNullOrWhiteSpace(companyName) ? null : companyName.Trim(),
            firstName?.Trim(),
            lastName?.Trim(),
            taxRegime,
            street.Trim(),
            streetNumber?.Trim(),
            postalCode.Trim(),
            city.Trim(),
            province?.Trim().ToUpperInvariant(),
            addressCountry.Trim().ToUpperInvariant(),
            email?.Trim().ToLowerInvariant(),
            sdiCode?.Trim().ToUpperInvariant(),
            pecAddress?.Trim().ToLowerInvariant());
    }

    /// <summary>
    /// Nome visualizzabile — denominazione aziendale oppure "Nome Cognome".
    /// </summary>
    public string DisplayName => CompanyName ?? $"{FirstName} {LastName}".Trim();

    /// <summary>
    /// Restituisce un nuovo snapshot con i dati personali anonimizzati e gli
    /// identificativi fiscali conservati (decisione D-027).
    /// </summary>
    public ErrorOr<PartySnapshot> AsPseudonymized() =>
        Create(
            countryCode: CountryCode,
            vatId: VatId,
            fiscalCode: FiscalCode,
            companyName: CompanyName is null ? null : "INTERESSATO RIMOSSO",
            firstName: FirstName is null ? null : "INTERESSATO",
            lastName: LastName is null ? null : "RIMOSSO",
            taxRegime: TaxRegime, // Fiscale: lo storico contabile deve restare accessibile.
            street: "—",
            streetNumber: null,
            postalCode: "00000",
            city: "—",
            province: null,
            addressCountry: AddressCountry,
            email: null,
            sdiCode: null,
            pecAddress: null);

    /// <summary>
    /// Every field takes part, so a pseudonymised copy differs from its source unless the source
    /// already held the same placeholder and null values.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return CountryCode;
        yield return VatId;
        yield return FiscalCode;
        yield return CompanyName;
        yield return FirstName;
        yield return LastName;
        yield return TaxRegime;
        yield return Street;
        yield return StreetNumber;
        yield return PostalCode;
        yield return City;
        yield return Province;
        yield return AddressCountry;
        yield return Email;
        yield return SdiCode;
        yield return PecAddress;
    }
}
