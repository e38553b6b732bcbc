/*
 * Handles a remote request to add a clinical note by opening a new clinical episode on the
 * customer's patient file. HandleAsync first checks that the caller's endpoint has an
 * operator-authenticated session. It then parses the protobuf payload, turns the CustomerId string
 * into a Ulid and picks the customer's first Active or Draft clinical profile. It stores a new
 * episode whose text joins the note's title and content. Every path answers with
 * AddClinicalNoteResp: failures carry Success false and an error text built by Fail, and success
 * carries the stored episode's Id.
 */
using System;
using System.Linq;
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Ulid = System.Ulid;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class AddClinicalNoteMessageHandler : INetworkMessageHandler
{
    private readonly IPatientClinicalProfileRepository _profiles;
    private readonly IClinicalEpisodeRepository        _episodes;
    private readonly LiteSessionStore                  _sessions;
    private readonly ILogger<AddClinicalNoteMessageHandler> _logger;

    public int MessageType => MessageTypes.AddClinicalNoteReq;

    public AddClinicalNoteMessageHandler(
        IPatientClinicalProfileRepository profiles,
        IClinicalEpisodeRepository        episodes,
        LiteSessionStore                  sessions,
        ILogger<AddClinicalNoteMessageHandler> logger)
    {
        _profiles = profiles;
        _episodes = episodes;
        _sessions = sessions;
        _logger   = logger;
    }

    public async Task<(IMessage, int)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        // The != true comparison rejects both a missing session (null) and a session whose
        // operator is not authenticated.
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("AddClinicalNoteReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (Fail("Operatore non autenticato."), MessageTypes.AddClinicalNoteResp);
        }

        var request = AddClinicalNoteRequest.Parser.ParseFrom(context.Payload);

        if (!Ulid.TryParse(request.CustomerId, out var ulid))
            return (Fail("CustomerId non valido."), MessageTypes.AddClinicalNoteResp);

        var customerId = new Domain.Customers.CustomerId(ulid);

        var profilesResult = await _profiles.ListForCustomerAsync(customerId, context.CancellationToken);
        if (profilesResult.IsError)
            return (Fail("Impossibile recuperare la cartella clinica."), MessageTypes.AddClinicalNoteResp);

        // Profiles are taken in the order the repository returns them. The first one in Active or
        // Draft status is used even when several match, and profiles in any other status are
        // skipped.
        var profile = profilesResult.Value
            .FirstOrDefault(p => p.Status is
                PatientFileLifecycleStatus.Active or
                PatientFileLifecycleStatus.Draft);

        if (profile is null)
            return (Fail("Nessuna cartella clinica attiva per questo paziente."), MessageTypes.AddClinicalNoteResp);

        // A blank or whitespace-only Content leaves just the title; otherwise a blank line
        // separates the two, e.g. title "Check-up" and content "BP normal" give "Check-up\n\nBP
        // normal".
        var content = string.IsNullOrWhiteSpace(request.Content)
            ? request.Title
            : request.Title + "\n\n" + request.Content;

        var openResult = ClinicalEpisode.Open(
            ClinicalEpisodeId.New(),
            profile.Id,
            content);

        if (openResult.IsError)
            return (Fail(openResult.FirstError.Description), MessageTypes.AddClinicalNoteResp);

        // The Id sent back to the client comes from the episode returned by AddAsync. Validation
        // errors from Open and storage errors from AddAsync both pass only their first error
        // description through to the client.
        var addResult = await _episodes.AddAsync(openResult.Value, context.CancellationToken);
        if (addResult.IsError)
            return (Fail(addResult.FirstError.Description), MessageTypes.AddClinicalNoteResp);

        _logger.LogInformation(
            "AddClinicalNoteReq from {Remote}: episode '{Title}' added for customer {Customer}",
            context.RemoteEndPoint, request.Title, request.CustomerId);

        return (new AddClinicalNoteResponse
        {
            Success   = true,
            EpisodeId = addResult.Value.Id.ToString(),
        }, MessageTypes.AddClinicalNoteResp);
    }

    private static AddClinicalNoteResponse Fail(string message) =>
        new() { Success = false, ErrorMessage = message };
}
