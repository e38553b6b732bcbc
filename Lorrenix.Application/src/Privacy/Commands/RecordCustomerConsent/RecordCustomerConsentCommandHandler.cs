/*
 * Records a set of consent decisions for a person-type customer against the current consent
 * definition. It validates the customer and checks that every active mandatory item is granted. It
 * then turns each input decision into a snapshot of the item's id, category and title, and saves a
 * new record stamped with the current operator when there is one. Any error stops the sequence
 * before the record is added.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;

/// <summary>
/// Registra lo stato del consenso di un cliente (persona fisica), scegliendo
/// tra le voci definite nella scheda di informativa vigente. Le voci
/// obbligatorie devono essere accordate perché il consenso venga registrato.
/// </summary>
internal sealed class RecordCustomerConsentCommandHandler(
    IConsentRecordRepository records,
    IConsentDefinitionRepository definitions,
    ICustomerRepository customers,
    ICurrentOperatorContext currentOperator)
        : IRequestHandler<RecordCustomerConsentCommand, ErrorOr<ConsentRecordDto>>
{
    public async ValueTask<ErrorOr<ConsentRecordDto>> Handle(
        RecordCustomerConsentCommand request,
        CancellationToken cancellationToken)
    {
        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return Error.Validation("Consent.CustomerId", "CustomerId non valido (ULID atteso).");

        var customerResult = await customers.GetByIdAsync(new CustomerId(ulid), cancellationToken);
        if (customerResult.IsError) return customerResult.Errors;
        // Only customers of type Person pass; every other type is rejected before
        // the consent definition is loaded.
        if (customerResult.Value.Type != CustomerType.Person)
            return Error.Validation("Consent.NotPerson",
                "Il consenso si raccoglie solo per le persone fisiche.");

        var definition = await definitions.GetOrCreateAsync(cancellationToken);
        // Only active items are keyed by id, so a decision for an inactive or unknown item fails
        // in the loop below.
        var activeItems = definition.Items.Where(i => i.IsActive).ToDictionary(i => i.Id);

        // Controllo "obbligatori accordati" prima di toccare il database, su tutti gli elementi attivi.
        var missingMandatory = definition.Items
            .Where(i => i.IsActive && i.IsMandatory)
            .Where(i => !request.Decisions.Any(d =>
                new ConsentItemId(d.ItemId).Equals(i.Id) && d.Granted))
            .ToList();
        // For example, with active mandatory items A and B, decisions granting A and denying B
        // report B as missing. If B appears twice, it passes as long as either copy grants it.
        if (missingMandatory.Count > 0)
        {
            return Error.Validation("Consent.MissingMandatory",
                "Mancano consensi obbligatori: " + string.Join(", ", missingMandatory.Select(i => i.Title)) + ".");
        }

        var decisions = new List<ConsentDecision>(request.Decisions.Count);
        foreach (var input in request.Decisions)
        {
            // Duplicate item ids in the input are not merged here, so each one produces its own
            // decision.
            if (!activeItems.TryGetValue(new ConsentItemId(input.ItemId), out var item))
                return Error.Validation("Consent.UnknownItem",
                    $"Voce di consenso sconosciuta o disattivata: {input.ItemId}.");

            // The title and category are taken from the definition, not from the request.
            var decisionResult = ConsentDecision.Create(item.Id, item.Category, item.Title, input.Granted);
            if (decisionResult.IsError) return decisionResult.Errors;
            decisions.Add(decisionResult.Value);
        }

        // When there is no current operator, both the operator id and the name are passed as null.
        var currentOp = currentOperator.Current;
        var recordResult = ConsentRecord.Create(
            ConsentRecordId.New(),
            customerResult.Value.Id,
            request.ContextType,
            decisions,
            currentOp?.Id,
            currentOp?.Name,
            request.ContextReference,
            request.Notes);
        if (recordResult.IsError) return recordResult.Errors;

        var added = await records.AddAsync(recordResult.Value, cancellationToken);
        if (added.IsError) return added.Errors;
        // The DTO is mapped from the record the repository returns after adding it.
        return added.Value.ToDto();
    }
}
