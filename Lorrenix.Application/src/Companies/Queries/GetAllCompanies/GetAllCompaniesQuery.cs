/*
 * Answers a request for every stored company by loading them all from the repository and mapping
 * each to a CompanyDto; a repository error is passed through unchanged.
 */
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Companies;
using Synaptrix;

namespace Lorrenix.Application.Companies.Queries.GetAllCompanies;

public sealed record GetAllCompaniesQuery : IRequest<ErrorOr<IReadOnlyList<CompanyDto>>>;

internal sealed class GetAllCompaniesQueryHandler(ICompanyRepository repository)
    : IRequestHandler<GetAllCompaniesQuery, ErrorOr<IReadOnlyList<CompanyDto>>>
{
    public async ValueTask<ErrorOr<IReadOnlyList<CompanyDto>>> Handle(
        GetAllCompaniesQuery request, CancellationToken cancellationToken)
    {
        var result = await repository.GetAllAsync(cancellationToken);

        if (result.IsError)
            return result.Errors;

        // ToList runs the lazy mapping once, so the read-only wrapper returned to callers holds
        // finished DTOs.
        return result.Value.Select(CompanyMapper.ToDto).ToList().AsReadOnly();
    }
}
