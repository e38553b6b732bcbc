/*
 * Returns the id of the company chosen in stored preferences as a string, or a NotFound error when
 * no choice has been stored.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Synaptrix;

namespace Lorrenix.Application.Companies.Queries.GetSelectedCompanyId;

public sealed record GetSelectedCompanyIdQuery : IRequest<ErrorOr<string>>;

internal sealed class GetSelectedCompanyIdQueryHandler(ICompanyPreferenceRepository preferenceRepository)
    : IRequestHandler<GetSelectedCompanyIdQuery, ErrorOr<string>>
{
    public async ValueTask<ErrorOr<string>> Handle(
        GetSelectedCompanyIdQuery request, CancellationToken cancellationToken)
    {
        var companyId = await preferenceRepository.GetSelectedCompanyIdAsync(cancellationToken);

        // Null means no selection is stored, and callers get an error instead of an empty id.
        if (companyId is null)
        {
            return Error.NotFound("Company.NotSelected", "Nessuna azienda selezionata.");
        }

        return companyId.Value.ToString();
    }
}
