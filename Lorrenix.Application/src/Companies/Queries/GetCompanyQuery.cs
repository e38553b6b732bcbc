/*
 * Resolves which company to return. The handler first asks the preference store for a selected
 * company id and loads that company by id. If no id is stored or that lookup fails, it falls back
 * to the repository's GetAsync. A null result becomes a NotFound error.
 */
using ErrorOr;

using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Repositories;

using Synaptrix;

namespace Lorrenix.Application.Companies.Queries;

public sealed record GetCompanyQuery() : IRequest<ErrorOr<CompanyDto>>;

internal sealed class GetCompanyQueryHandler : IRequestHandler<GetCompanyQuery, ErrorOr<CompanyDto>>
{
    private readonly ICompanyRepository _repository;
    private readonly ICompanyPreferenceRepository _preferences;

    public GetCompanyQueryHandler(ICompanyRepository repository, ICompanyPreferenceRepository preferences)
    {
        _repository = repository;
        _preferences = preferences;
    }

    public async ValueTask<ErrorOr<CompanyDto>> Handle(GetCompanyQuery request, CancellationToken cancellationToken)
    {
        var selectedId = await _preferences.GetSelectedCompanyIdAsync(cancellationToken);
        if (selectedId is not null)
        {
            var selected = await _repository.GetByIdAsync(selectedId, cancellationToken);
            // An error from the selected-id lookup is dropped rather than returned, so a stored id
            // that no longer resolves still ends in the fallback lookup.
            if (!selected.IsError)
                return CompanyMapper.ToDto(selected.Value);
        }

        var result = await _repository.GetAsync(cancellationToken);
        if (result.IsError)
            return result.Errors;
        if (result.Value is null)
            return Error.NotFound("Company.NotFound", "Nessuna azienda configurata.");

        return CompanyMapper.ToDto(result.Value);
    }
}
