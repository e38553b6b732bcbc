/*
 * Answers a remote request for one customer's clinical episodes, newest first, after checking that
 * the calling endpoint has an operator-authenticated session. The customer ID in the request
 * selects a single patient profile. That profile's episodes are listed, and each is labelled with
 * the name of the profile's owning operator. Every failure path returns an empty list under the
 * same response type, from missing authentication to a repository error, so the caller cannot tell
 * a refusal from a customer with no episodes.
 */
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class ClinicalEpisodesListMessageHandler : INetworkMessageHandler
{
    private readonly IPatientClinicalProfileRepository _profiles;
    private readonly IClinicalEpisodeRepository _episodes;
    private readonly IOperatorRepository _operators;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<ClinicalEpisodesListMessageHandler> _logger;

    public int MessageType => MT.ClinicalEpisodesListReq;

    public ClinicalEpisodesListMessageHandler(
        IPatientClinicalProfileRepository profiles,
        IClinicalEpisodeRepository episodes,
        IOperatorRepository operators,
        LiteSessionStore sessions,
        ILogger<ClinicalEpisodesListMessageHandler> logger)
    {
        _profiles = profiles;
        _episodes = episodes;
        _operators = operators;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session fails this check just like an unauthenticated one, because a null
        // result is not equal to true.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("ClinicalEpisodesListReq from {Remote}: operator not authenticated", context.RemoteEndPoint);
            return (new ClinicalEpisodesListResponse(), MT.ClinicalEpisodesListResp);
        }

        // A malformed payload makes ParseFrom throw, so the exception leaves this method instead
        // of producing an empty reply.
        var req = ClinicalEpisodesListRequest.Parser.ParseFrom(context.Payload);

        if (!Ulid.TryParse(req.CustomerId, out var customerUlid))
        {
            _logger.LogWarning("ClinicalEpisodesListReq from {Remote}: invalid customer ID", context.RemoteEndPoint);
            return (new ClinicalEpisodesListResponse(), MT.ClinicalEpisodesListResp);
        }

        var customerId = new CustomerId(customerUlid);

        var profilesResult = await _profiles.ListForCustomerAsync(customerId, context.CancellationToken);
        if (profilesResult.IsError)
            return (new ClinicalEpisodesListResponse(), MT.ClinicalEpisodesListResp);

        // Only the first Active or Closed profile, in the repository's order, is used. Profiles in
        // other statuses are skipped, and any further matching ones are ignored.
        var profile = profilesResult.Value
            .FirstOrDefault(p => p.Status is PatientFileLifecycleStatus.Active or PatientFileLifecycleStatus.Closed);

        if (profile is null)
            return (new ClinicalEpisodesListResponse(), MT.ClinicalEpisodesListResp);

        var episodesResult = await _episodes.ListByProfileAsync(profile.Id, cancellationToken: context.CancellationToken);
        if (episodesResult.IsError)
            return (new ClinicalEpisodesListResponse(), MT.ClinicalEpisodesListResp);

        var operatorResult = await _operators.GetByIdAsync(profile.OwnerOperatorId, context.CancellationToken);
        // A failed operator lookup does not stop the listing; the episodes are sent with an empty
        // operator name.
        var operatorName = operatorResult.IsError ? string.Empty : operatorResult.Value.Name;

        var resp = new ClinicalEpisodesListResponse();
        // Every item carries the same operator name, the profile owner's, whoever opened the
        // individual episode.
        foreach (var ep in episodesResult.Value.OrderByDescending(e => e.OpenedAt))
        {
            // The title is the first line of the open reason, trimmed: "Neck pain \nFollow-up
            // notes" gives "Neck pain". A null reason gives an empty title.
            var title = ep.OpenReason?.Split('\n', 2, StringSplitOptions.TrimEntries)[0] ?? string.Empty;
            // The date is the opening moment converted to the host's local time zone and cut to a
            // day, so an episode opened close to midnight can show a different day than in UTC.
            resp.Episodes.Add(new ClinicalEpisodeItem
            {
                Id = ep.Id.ToString(),
                Date = ep.OpenedAt.ToLocalTime().ToString("yyyy-MM-dd"),
                Title = title,
                OperatorName = operatorName,
            });
        }

        return (resp, MT.ClinicalEpisodesListResp);
    }
}
