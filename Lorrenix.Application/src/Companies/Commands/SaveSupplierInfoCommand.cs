/*
 * Carries the supplier data that SaveSupplierInfoCommandHandler validates and writes onto a
 * company, producing a CompanyDto or errors.
 */
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;

namespace Lorrenix.Application.Companies.Commands;

/// <summary>
/// CompanyId and TaxRegime are raw strings that the handler parses. The optional members default to
/// null or false, except DefaultRivalsaSubjectToWithholding, which defaults to true.
/// </summary>
public sealed record SaveSupplierInfoCommand(
    string CompanyId,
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
    string? Phone = null,
    string? Fax = null,
    string? Email = null,
    string? AdminReference = null,
    bool ApplyStampByDefault = false,
    string? DefaultWithholdingType = null,
    decimal? DefaultWithholdingRate = null,
    string? DefaultWithholdingPaymentReason = null,
    string? DefaultRivalsaTipoCassa = null,
    decimal? DefaultRivalsaRate = null,
    decimal? DefaultRivalsaVatRate = null,
    bool DefaultRivalsaSubjectToWithholding = true) : IRequest<ErrorOr<CompanyDto>>;
