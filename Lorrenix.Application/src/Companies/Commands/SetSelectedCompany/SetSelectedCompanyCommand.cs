/*
 * Makes a company the selected one. The ID text is parsed as a ULID, the choice is stored as a
 * preference, the app switches to that company, and an admin operator is added if none exists. The
 * steps run in that order. Only a malformed ID yields an error, since the handler inspects no
 * result from the later calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;
using Lorrenix.Domain.Companies;
using Synaptrix;

namespace Lorrenix.Application.Companies.Commands.SetSelectedCompany;

public sealed record SetSelectedCompanyCommand(string CompanyId)
    : IRequest<ErrorOr<Updated>>;

internal sealed class SetSelectedCompanyCommandHandler(
    ICompanyPreferenceRepository preferenceRepository,
    ICompanySwitchService companySwitchService,
    Lorrenix.Domain.Operators.IOperatorRepository operatorRepository)
    : IRequestHandler<SetSelectedCompanyCommand, ErrorOr<Updated>>
{
    private readonly ICompanyPreferenceRepository _preferenceRepository = preferenceRepository;
    private readonly ICompanySwitchService _companySwitchService = companySwitchService;
    private readonly Lorrenix.Domain.Operators.IOperatorRepository _operatorRepository = operatorRepository;

    public async ValueTask<ErrorOr<Updated>> Handle(
        SetSelectedCompanyCommand request,
        CancellationToken cancellationToken)
    {
        // Valida e parsa l'ID
        if (!Ulid.TryParse(request.CompanyId, out var ulidId))
        {
            // Returning here, before any await, leaves the stored preference and the active
            // company untouched.
            return Error.Validation(
                "Company.InvalidId",
                $"ID azienda non valido: {request.CompanyId}");
        }

        var companyId = new CompanyId(ulidId);

        // Persiste nel preference repository
        await _preferenceRepository.SetSelectedCompanyIdAsync(companyId, cancellationToken);

        // Passa all'azienda selezionata
        await _companySwitchService.SwitchToAsync(companyId, cancellationToken);

        // Se l'azienda selezionata non ha ancora un operatore Admin, lo creiamo subito.
        if (!await _operatorRepository.ExistsAdminAsync(cancellationToken))
        {
            // The existence check and the insert run only after SwitchToAsync has completed.
            var admin = Lorrenix.Domain.Operators.Operator.CreateAdmin();
            await _operatorRepository.AddAsync(admin, cancellationToken);
        }

        return Result.Updated;
    }
}
