/*
 * Creates or updates the supplier data of a company. It parses the tax regime and builds a
 * SupplierInfo value before touching the repository. It then picks the company. A valid ULID loads
 * that company, or creates a new one when the lookup returns NotFound. Any other id falls back to
 * the single company that GetAsync returns. The info is then applied, the company saved, and the
 * result mapped to a DTO, with errors returned at each step.
 */
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Companies.Commands;

internal sealed class SaveSupplierInfoCommandHandler : IRequestHandler<SaveSupplierInfoCommand, ErrorOr<CompanyDto>>
{
    private readonly ICompanyRepository _repository;

    public SaveSupplierInfoCommandHandler(ICompanyRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<CompanyDto>> Handle(SaveSupplierInfoCommand request, CancellationToken cancellationToken)
    {
        // TaxRegime is parsed case-sensitively, and numeric strings are accepted too.
        if (!Enum.TryParse<TaxRegime>(request.TaxRegime, out var taxRegime))
        {
            return Error.Validation("SupplierInfo.TaxRegime", $"Regime fiscale non riconosciuto: {request.TaxRegime}");
        }

        // SupplierInfo.Create validates the fields, so invalid input is rejected before any
        // repository call.
        var infoResult = SupplierInfo.Create(
            request.CountryCode,
            request.VatId,
            request.FiscalCode,
            request.CompanyName,
            request.FirstName,
            request.LastName,
            taxRegime,
            request.Street,
            request.StreetNumber,
            request.PostalCode,
            request.City,
            request.Province,
            request.Country,
            request.Phone,
            request.Fax,
            request.Email,
            request.AdminReference,
            request.ApplyStampByDefault,
            request.DefaultWithholdingType,
            request.DefaultWithholdingRate,
            request.DefaultWithholdingPaymentReason,
            request.DefaultRivalsaTipoCassa,
            request.DefaultRivalsaRate,
            request.DefaultRivalsaVatRate,
            request.DefaultRivalsaSubjectToWithholding);

        if (infoResult.IsError)
        {
            return infoResult.Errors;
        }

        Company company;
        // The id shape chooses the path. A ULID string addresses a specific company, while
        // anything else, including an empty string, uses the existing company.
        if (Ulid.TryParse(request.CompanyId, out var ulid))
        {
            var getResult = await _repository.GetByIdAsync(new CompanyId(ulid), cancellationToken);
            if (getResult.IsError)
            {
                // NotFound alone counts as "create". Only the first error's type is checked, and
                // any other failure is returned unchanged.
                if (getResult.FirstError.Type == ErrorType.NotFound)
                {
                    // The new company takes the requested id, so the save below stores it under
                    // the id the caller gave.
                    company = Company.Create(new CompanyId(ulid));
                }
                else
                {
                    return getResult.Errors;
                }
            }
            else
            {
                company = getResult.Value;
            }
        }
        else
        {
            var getResult = await _repository.GetAsync(cancellationToken);
            if (getResult.IsError)
            {
                return getResult.Errors;
            }

            // A non-ULID id with no stored company leaves nothing to update, so this is a
            // validation error.
            if (getResult.Value is null)
            {
                return Error.Validation("Company.Id", "L'identificatore fornito non è un ULID valido e non esiste nessuna azienda.");
            }

            company = getResult.Value;
        }

        // The company is changed in memory only; the change lasts only if the save below succeeds.
        company.UpdateSupplierInfo(infoResult.Value);

        var saveResult = await _repository.SaveAsync(company, cancellationToken);
        if (saveResult.IsError)
        {
            return saveResult.Errors;
        }

        return CompanyMapper.ToDto(company);
    }
}
