/*
 * Updates the logo, web site and default sender key of a company and returns its mapped DTO. The
 * target is the company whose ID is stored as selected. If no ID is stored, the lookup reports
 * NotFound, or it yields no value, the handler falls back to the default company from GetAsync. It
 * returns NotFound only if that company is also absent. All three fields are written on every
 * call, so a null argument is passed on rather than skipped.
 */
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands;

public sealed record UpdateCompanySettingsCommand(
    string? LogoUri,
    string? WebSite,
    string? DefaultSenderKey = null)
    : IRequest<ErrorOr<CompanyDto>>;

internal sealed class UpdateCompanySettingsCommandHandler(
    ICompanyRepository repository,
    ICompanyPreferenceRepository preferences)
    : IRequestHandler<UpdateCompanySettingsCommand, ErrorOr<CompanyDto>>
{
    private readonly ICompanyRepository _repository = repository;
    private readonly ICompanyPreferenceRepository _preferences = preferences;

    public async ValueTask<ErrorOr<CompanyDto>> Handle(
        UpdateCompanySettingsCommand request,
        CancellationToken cancellationToken)
    {
        // Resolve the selected company via the preference repository.
        Company? company = null;
        var selectedId = await _preferences.GetSelectedCompanyIdAsync(cancellationToken);
        if (selectedId is not null)
        {
            var selectedResult = await _repository.GetByIdAsync(selectedId, cancellationToken);
            if (!selectedResult.IsError)
            {
                company = selectedResult.Value;
            }
            else if (selectedResult.FirstError.Type != ErrorType.NotFound)
            {
                return selectedResult.Errors;
            }
        }

        // Nessuna azienda selezionata (o azienda selezionata non trovata): ricade sull'azienda predefinita.
        if (company is null)
        {
            var companyResult = await _repository.GetAsync(cancellationToken);
            if (companyResult.IsError)
                return companyResult.Errors;

            if (companyResult.Value is null)
                return Error.NotFound("Company.NotFound", "Nessuna azienda configurata. Salvare prima i dati del cedente/prestatore.");

            company = companyResult.Value;
        }

        company.UpdateLogo(request.LogoUri);
        company.UpdateWebSite(request.WebSite);
        company.UpdateDefaultSenderKey(request.DefaultSenderKey);

        // The DTO is mapped from the in-memory company, and only after the save succeeded.
        var saveResult = await _repository.SaveAsync(company, cancellationToken);
        if (saveResult.IsError)
            return saveResult.Errors;

        return CompanyMapper.ToDto(company);
    }
}
