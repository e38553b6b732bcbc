/*
 * Flat, sealed record of a supplier's identity, address, contact details and default tax settings,
 * compared by value.
 */
namespace Lorrenix.Application.Companies.DTOs;

/// <summary>
/// Only the three rate parameters are declared as decimal?, so they alone can hold no value.
/// </summary>
public sealed record SupplierInfoDto(
    string CountryCode,
    string VatId,
    string FiscalCode,
    string CompanyName,
    string FirstName,
    string LastName,
    string TaxRegime,
    string Street,
    string StreetNumber,
    string PostalCode,
    string City,
    string Province,
    string Country,
    string Phone,
    string Fax,
    string Email,
    string AdminReference,
    bool ApplyStampByDefault,
    string DefaultWithholdingType,
    decimal? DefaultWithholdingRate,
    string DefaultWithholdingPaymentReason,
    string DefaultRivalsaTipoCassa,
    decimal? DefaultRivalsaRate,
    decimal? DefaultRivalsaVatRate,
    bool DefaultRivalsaSubjectToWithholding);
