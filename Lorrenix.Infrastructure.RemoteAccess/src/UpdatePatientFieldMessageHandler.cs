/*
 * Lets a remote client edit one patient field at a time: a phone number, an email address or the
 * anamnesis summary. HandleAsync looks up the caller's session by remote endpoint and requires an
 * authenticated operator. It then checks the customer id and dispatches on the field name. Contact
 * edits load the customer, replace contacts of the matching type and save the customer through the
 * customer repository. Anamnesis edits change the first open clinical profile through ApplyChanges
 * and save it through the profile repository. Every outcome is returned as an
 * UpdatePatientFieldResponse.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.Operators;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles LiteProtocol.MSG_UPDATE_PATIENT_FIELD_REQ (84) from LiteClient.
/// Requires an authenticated operator session; persists the changed contact directly.
/// </summary>
internal sealed class UpdatePatientFieldMessageHandler : INetworkMessageHandler
{
    private readonly ICustomerRepository _customers;
    private readonly IPatientClinicalProfileRepository _profiles;
    /// <summary>
    /// Sessions are keyed by the remote endpoint; the anamnesis path also reads the session's
    /// OperatorId to attribute the change.
    /// </summary>
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<UpdatePatientFieldMessageHandler> _logger;

    /// <summary>
    /// Every reply from this handler, success or failure, is tagged MSG_UPDATE_PATIENT_FIELD_RESP
    /// rather than this request type.
    /// </summary>
    public int MessageType => LiteProtocol.MSG_UPDATE_PATIENT_FIELD_REQ;

    public UpdatePatientFieldMessageHandler(
        ICustomerRepository customers,
        IPatientClinicalProfileRepository profiles,
        LiteSessionStore sessions,
        ILogger<UpdatePatientFieldMessageHandler> logger)
    {
        _customers = customers;
        _profiles = profiles;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage response, int responseType)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        // A missing session (null) and an unauthenticated one both fail this comparison with true,
        // so either is rejected before the payload is parsed.
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("UpdatePatientFieldReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (Fail("Operatore non autenticato."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);
        }

        var request = UpdatePatientFieldRequest.Parser.ParseFrom(context.Payload);

        // The id must parse as a ULID; an empty or malformed string gets a failure reply, and
        // nothing is loaded.
        if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
            return (Fail("CustomerId non valido."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        var customerId = new CustomerId(customerUlid);

        // Field names match exactly and case-sensitively: "Phone" is stored as a Mobile contact,
        // and any other spelling, such as "phone", is reported as unsupported.
        return request.FieldName switch
        {
            "Phone" => await UpdateContactAsync(customerId, ContactType.Mobile, request.Value, context),
            "Email" => await UpdateContactAsync(customerId, ContactType.Email, request.Value, context),
            "AnamnesisSummary" => await UpdateAnamnesisSummaryAsync(customerId, request.Value, session, context),
            _ => (Fail($"Campo '{request.FieldName}' non supportato."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP),
        };
    }

    private async Task<(IMessage, int)> UpdateContactAsync(
        CustomerId customerId, ContactType contactType, string value, IMessageHandlerContext context)
    {
        var customerResult = await _customers.GetByIdAsync(customerId, context.CancellationToken);
        if (customerResult.IsError)
            return (Fail("Cliente non trovato."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        var customer = customerResult.Value;

        // Remove existing contacts of the same type
        var existing = customer.Contacts
            .Where(c => c.Type == contactType ||
                       (contactType == ContactType.Mobile && c.Type == ContactType.Phone))
            .ToList();

        // Updating Mobile also removes Phone-typed entries, so a customer holding one Phone and
        // one Mobile contact ends up with only the new Mobile one.
        foreach (var c in existing)
            customer.RemoveContact(c);

        // Add new contact unless clearing (empty value)
        if (!string.IsNullOrWhiteSpace(value))
        {
            // A whitespace-only value skips this block, so the request just clears that contact
            // type; an error from Create or AddContact returns before UpdateAsync, so the removals
            // above are not saved on that path.
            var contactResult = Contact.Create(contactType, value, isPrimary: true);
            if (contactResult.IsError)
                return (Fail(contactResult.FirstError.Description), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

            var addResult = customer.AddContact(contactResult.Value);
            if (addResult.IsError)
                return (Fail(addResult.FirstError.Description), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);
        }

        // The whole customer is written back, including the removals when no new contact was
        // added.
        var updateResult = await _customers.UpdateAsync(customer, context.CancellationToken);
        if (updateResult.IsError)
            return (Fail(updateResult.FirstError.Description), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        // The log shows the contact type, so a "Phone" request is logged as Mobile.
        _logger.LogInformation("UpdatePatientFieldReq from {Remote}: {Field} updated for customer {Customer}",
            context.RemoteEndPoint, contactType, customerId);

        return (new UpdatePatientFieldResponse { Success = true }, LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);
    }

    private async Task<(IMessage, int)> UpdateAnamnesisSummaryAsync(
        CustomerId customerId, string value, LiteSession session, IMessageHandlerContext context)
    {
        var profilesResult = await _profiles.ListForCustomerAsync(customerId, context.CancellationToken);
        if (profilesResult.IsError)
            return (Fail("Impossibile recuperare la cartella clinica."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        // Only Draft or Active profiles are editable; if there are several, the first one in the
        // repository's list is used.
        var profile = profilesResult.Value.FirstOrDefault(p =>
            p.Status is PatientFileLifecycleStatus.Draft
                      or PatientFileLifecycleStatus.Active);

        if (profile is null)
            return (Fail("Nessuna cartella clinica attiva per questo paziente."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        // The operator id is checked after the profile lookup, so a patient with no open profile
        // is reported as such even if the session's OperatorId is not a Guid.
        if (!Guid.TryParse(session.OperatorId, out var operatorGuid))
            return (Fail("Operatore non valido."), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        // Only MotivoConsulto's description is swapped in a copy of the components. Its other four
        // fields keep their values.
        var newComponents = profile.Components with
        {
            MotivoConsulto = profile.Components.MotivoConsulto is { } motivo
                ? motivo with { Description = value }
                : new MotivoConsulto(value, null, null, null, null)
        };

        var changesResult = profile.ApplyChanges(newComponents, new OperatorId(operatorGuid));
        if (changesResult.IsError)
            return (Fail(changesResult.FirstError.Description), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);

        // When ApplyChanges reports no changes, nothing is saved, but the client still gets
        // Success = true and the update is logged.
        if (changesResult.Value.Count > 0)
        {
            var updateResult = await _profiles.UpdateAsync(profile, context.CancellationToken);
            if (updateResult.IsError)
                return (Fail(updateResult.FirstError.Description), LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);
        }

        _logger.LogInformation("UpdatePatientFieldReq from {Remote}: AnamnesisSummary updated for customer {Customer}",
            context.RemoteEndPoint, customerId);

        return (new UpdatePatientFieldResponse { Success = true }, LiteProtocol.MSG_UPDATE_PATIENT_FIELD_RESP);
    }

    /// <summary>
    /// The message text reaches the client as it is, including domain error descriptions.
    /// </summary>
    private static UpdatePatientFieldResponse Fail(string message) =>
        new() { Success = false, ErrorMessage = message };
}
