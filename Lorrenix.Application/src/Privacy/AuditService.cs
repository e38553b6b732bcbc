/*
 * Writes one audit entry per call for an action on a customer, stamped with the current operator's
 * id and name, and only when the DataPrivacy module is enabled. If no display name is given, it
 * loads the customer and records only person-type customers, taking the name from PersonName. When
 * a name is supplied, that lookup and the person check are skipped. A missing customer ends the
 * call silently and any exception is logged as a warning, so callers never see an error from here.
 */
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Audit;

namespace Lorrenix.Application.Privacy;

public sealed class AuditService : IAuditService
{
    private readonly IAuditEntryRepository _repository;
    private readonly ICustomerRepository _customers;
    private readonly ICurrentOperatorContext _operator;
    private readonly IModuleRegistry _modules;
    private readonly ILogger<AuditService> _logger;

    public AuditService(
        IAuditEntryRepository repository,
        ICustomerRepository customers,
        ICurrentOperatorContext currentOperator,
        IModuleRegistry modules,
        ILogger<AuditService> logger)
    {
        _repository = repository;
        _customers = customers;
        _operator = currentOperator;
        _modules = modules;
        _logger = logger;
    }

    public async Task RecordAsync(
        AuditActionType action,
        CustomerId customerId,
        string? customerDisplayName = null,
        Guid? relatedEntityId = null,
        string? relatedEntityType = null,
        string? notes = null,
        CancellationToken ct = default)
    {
        try
        {
            // With the module off, nothing is looked up or recorded.
            if (!_modules.IsEnabled(LorrenixModule.DataPrivacy))
                return;

            if (customerDisplayName is null)
            {
                var customer = await _customers.GetByIdAsync(customerId, ct);
                if (customer.IsError)
                    return;

                // L'audit si registra solo per i clienti di tipo persona.
                if (customer.Value.Type != CustomerType.Person)
                    return;

                // PersonName may be null, which leaves the stored display name null.
                customerDisplayName = customer.Value.PersonName?.FullName;
            }

            // Current may be null, in which case the operator id and name are stored as null.
            var op = _operator.Current;
            var entry = AuditEntry.Record(
                AuditEntryId.New(),
                action,
                customerId,
                customerDisplayName,
                op?.Id,
                op?.Name,
                relatedEntityId,
                relatedEntityType,
                notes);

            await _repository.AddAsync(entry, ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Errore nella registrazione audit per {Action} su cliente {CustomerId}: {Message}",
                action, customerId, ex.Message);
        }
    }
}
