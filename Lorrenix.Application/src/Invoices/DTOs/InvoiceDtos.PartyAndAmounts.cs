using System.Runtime.CompilerServices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.DTOs;

/// <summary>
/// Immutable snapshot DTO representing a party (seller or buyer) on an invoice,
/// suitable for mapping to the FatturaPA XML structure.
/// </summary>
/// <param name="CountryCode">ISO 3166-1 alpha-2 country code for the VAT identifier (e.g. "IT").</param>
/// <param name="VatId">VAT number without country prefix (up to 28 chars).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/IdFiscaleIVA/IdCodice</param>
/// <param name="FiscalCode">Codice Fiscale (up to 16 chars).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/CodiceFiscale</param>
/// <param name="CompanyName">Company name for professional parties (max 80 chars).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/Anagrafica/Denominazione</param>
/// <param name="FirstName">First name (up to 60 chars, for physical persons).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/Anagrafica/Nome</param>
/// <param name="LastName">Last name (up to 60 chars, for physical persons).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/Anagrafica/Cognome</param>
/// <param name="TaxRegime">Fiscal regime code (e.g. RF01, RF19).
/// Maps to XML: CedentePrestatore/DatiAnagrafici/RegimeFiscale</param>
/// <param name="Street">Thoroughfare (max 60 chars).
/// Maps to XML: CedentePrestatore/Sede/Indirizzo</param>
/// <param name="StreetNumber">Civic number (max 8 chars).
/// Maps to XML: CedentePrestatore/Sede/NumeroCivico</param>
/// <param name="PostalCode">Postal/CAP code.
/// Maps to XML: CedentePrestatore/Sede/CAP</param>
/// <param name="City">Municipality (max 60 chars).
/// Maps to XML: CedentePrestatore/Sede/Comune</param>
/// <param name="Province">Two-letter province code (e.g. "UD", "MI"), required for Italian addresses.
/// Maps to XML: CedentePrestatore/Sede/Provincia</param>
/// <param name="AddressCountry">ISO 3166-1 alpha-2 country code for the address.
/// Maps to XML: CedentePrestatore/Sede/Nazione</param>
/// <param name="DisplayName">Human-readable name derived from Person or Company identity.
/// Maps to XML: Derived from Denominazione or Nome + Cognome respectively in Anagrafica</param>
/// <param name="Email">Email address (optional).
/// Maps to XML: CedentePrestatore/Contatti/Email</param>
/// <param name="SdiCode">SDI code for electronic invoicing.
/// Maps to XML: FatturaElettronicaHeader/DatiTrasmissione/CodiceDestinatario</param>
/// <param name="PecAddress">PEC address (optional, alternative to SDI code for sending invoices).
/// Maps to XML: FatturaElettronicaHeader/DatiTrasmissione/PECDestinatario</param>
public sealed record PartySnapshotDto(
    string CountryCode,
    string VatId,
    string FiscalCode,
    string CompanyName,
    string FirstName,
    string LastName,
    TaxRegime? TaxRegime,
    string Street,
    string StreetNumber,
    string PostalCode,
    string City,
    string Province,
    string AddressCountry,
    string DisplayName,
    string? Email = null,
    string? SdiCode = null,
    string? PecAddress = null);

/// <summary>
/// Immutable DTO representing a money value (amount + currency) on an invoice.
/// </summary>
/// <param name="Amount">Numeric amount.</param>
/// <param name="Currency">ISO 4217 currency code (e.g. "EUR").</param>
public sealed record MoneyDto(
    decimal Amount,
    string Currency);

/// <summary>
/// Immutable DTO representing a withholding tax (ritenuta alla fonte).
/// </summary>
/// <param name="Type">Tipo di ritenuta.
/// Maps to XML: DatiGeneraliDocumento/DatiRitenuta/TipoRitenuta</param>
/// <param name="TaxableAmount">Importo imponibile della ritenuta.</param>
/// <param name="Rate">Aliquota della ritenuta (0-100).
/// Maps to XML: DatiGeneraliDocumento/DatiRitenuta/AliquotaRitenuta</param>
/// <param name="Amount">Importo della ritenuta.
/// Maps to XML: DatiGeneraliDocumento/DatiRitenuta/ImportoRitenuta</param>
/// <param name="PaymentReason">Causale di pagamento (codice).
/// Maps to XML: DatiGeneraliDocumento/DatiRitenuta/CausalePagamento</param>
public sealed record WithholdingTaxDto(
    WithholdingTaxType Type,
    MoneyDto TaxableAmount,
    decimal Rate,
    MoneyDto Amount,
    string PaymentReason);

/// <summary>
/// Immutable DTO representing a rivalsa previdenziale, a social security
/// contribution charged to the customer on the invoice.
/// </summary>
/// <param name="TipoCassa">Contribution fund code (e.g. "TC01").
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/TipoCassa</param>
/// <param name="Rate">Percentuale della rivalsa (0-100).
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/AlCassa</param>
/// <param name="TaxableBase">Imponibile previdenziale della rivalsa.
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/ImponibileCassa</param>
/// <param name="Amount">Importo della rivalsa.
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/ImportoContributoCassa</param>
/// <param name="VatRate">Aliquota IVA della rivalsa.
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/AliquotaIVA</param>
/// <param name="VatAmount">Importo IVA della rivalsa.</param>
/// <param name="SubjectToWithholding">Indica se soggetta a ritenuta.
/// Maps to XML: DatiGeneraliDocumento/DatiCassaPrevidenziale/Ritenuta</param>
public sealed record RivalsaDto(
    string TipoCassa,
    decimal Rate,
    MoneyDto TaxableBase,
    MoneyDto Amount,
    decimal VatRate,
    MoneyDto VatAmount,
    bool SubjectToWithholding);
