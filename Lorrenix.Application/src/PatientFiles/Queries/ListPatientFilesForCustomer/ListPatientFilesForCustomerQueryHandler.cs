/*
 * Lists summaries of the clinical profiles held by one customer and adds the customer's display
 * name to each. The module switch is checked first, and then the customer id must parse as a ULID.
 * Profiles are fetched before the customer, so a failed profile lookup ends the call without
 * reading the customer.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.PatientFiles;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;

internal sealed class ListPatientFilesForCustomerQueryHandler
    : IRequestHandler<ListPatientFilesForCustomerQuery, ErrorOr<IReadOnlyList<PatientFileSummaryDto>>>
{
    private readonly IPatientClinicalProfileRepository _repository;
    private readonly ICustomerRepository _customers;
    private readonly IModuleRegistry _modules;

    public ListPatientFilesForCustomerQueryHandler(
        IPatientClinicalProfileRepository repository,
        ICustomerRepository customers,
        IModuleRegistry modules)
    {
        _repository = repository;
        _customers = customers;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<IReadOnlyList<PatientFileSummaryDto>>> Handle(
        ListPatientFilesForCustomerQuery request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return Error.Forbidden("PatientFiles.ModuleDisabled", "Modulo Cartelle Cliniche non attivo.");
        }

        if (!Ulid.TryParse(request.PatientCustomerId, out var parsed))
        {
            return Error.Validation("PatientFiles.InvalidCustomerId", "Identificativo paziente non valido.");
        }

        var customerId = new CustomerId(parsed);
        var items = await _repository.ListForCustomerAsync(customerId, cancellationToken);
        if (items.IsError)
        {
            return items.Errors;
        }

        // A failed customer lookup is not an error here: the summaries are still returned, each
        // with a null display name.
        string? displayName = null;
        // The customer is read even when the profile list is empty, and the result is then an
        // empty list.
        var customer = await _customers.GetByIdAsync(customerId, cancellationToken);
        if (!customer.IsError)
        {
            displayName = customer.Value.DisplayName;
        }

        // Every summary gets the same display name, since all profiles were fetched for one
        // customer id.
        return items.Value
            .Select(p => PatientFileMapper.ToSummaryDto(p, displayName))
            .ToList();
    }
}
