/*
 * Lists summaries of the clinical files owned by the signed-in operator. The handler first
 * requires the PatientFiles module and an authenticated operator. It then loads that operator's
 * profiles and resolves each patient's display name through the customer repository before mapping
 * to summary DTOs.
 */
using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForOperator;

/// <summary>
/// Lista dei fascicoli di pazienze in carico all'operatore corrente. RBAC indiretto
/// via dominio: nessun permissions check espliciti server-side; il vincolo dominico
/// /OwnerOperatorId/ è la garanzia.
/// </summary>
public sealed record ListPatientFilesForOperatorQuery
    : IRequest<ErrorOr<IReadOnlyList<PatientFileSummaryDto>>>;

internal sealed class ListPatientFilesForOperatorQueryHandler
    : IRequestHandler<ListPatientFilesForOperatorQuery, ErrorOr<IReadOnlyList<PatientFileSummaryDto>>>
{
    private readonly IPatientClinicalProfileRepository _repository;
    private readonly ICustomerRepository _customers;
    private readonly ICurrentOperatorContext _operator;
    private readonly IModuleRegistry _modules;

    public ListPatientFilesForOperatorQueryHandler(
        IPatientClinicalProfileRepository repository,
        ICustomerRepository customers,
        ICurrentOperatorContext currentOperator,
        IModuleRegistry modules)
    {
        _repository = repository;
        _customers = customers;
        _operator = currentOperator;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<PatientFileSummaryDto>>> Handle(
        ListPatientFilesForOperatorQuery request,
        CancellationToken cancellationToken)
    {
        // The module check runs before the operator check, so with the module disabled the caller
        // gets Forbidden even when nobody is signed in.
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");

        var operatorDto = _operator.Current;
        if (operatorDto is null)
            return Error.Unauthorized("PatientFiles.NoOperator", "Nessun operatore autenticato.");

        var profilesResult = await _repository.ListForOperatorAsync(
            new OperatorId(operatorDto.Id), cancellationToken);
        // A repository failure aborts the whole query, and its errors are returned as they are.
        if (profilesResult.IsError)
            return profilesResult.Errors;

        var items = new List<PatientFileSummaryDto>(profilesResult.Value.Count);
        foreach (var profile in profilesResult.Value)
        {
            // One customer lookup per profile, awaited in sequence, so the number of calls grows
            // with the list.
            var customerResult = await _customers.GetByIdAsync(profile.PatientCustomerId, cancellationToken);
            string? patientDisplayName = null;
            // A failed lookup does not drop the file: the summary is still added with a null
            // display name.
            if (!customerResult.IsError)
                patientDisplayName = customerResult.Value.DisplayName;

            items.Add(profile.ToSummaryDto(patientDisplayName));
        }

        // Items keep the order in which the repository returned the profiles.
        return items;
    }
}
