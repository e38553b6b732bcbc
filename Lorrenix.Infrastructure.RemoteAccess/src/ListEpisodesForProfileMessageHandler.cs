/*
 * Answers network message type 98 by checking that the remote endpoint's session is
 * operator-authenticated, parsing a protobuf request, sending a query for the requested profile,
 * and mapping each returned episode into a protobuf response. Authentication and query failures
 * reuse the same response type with Success false and an error text.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class ListEpisodesForProfileMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<ListEpisodesForProfileMessageHandler> _logger;

    /// <summary>
    /// Every reply from this handler, whether success or failure, is sent as type 99.
    /// </summary>
    public int MessageType => 98;

    public ListEpisodesForProfileMessageHandler(ISender sender, LiteSessionStore sessions, ILogger<ListEpisodesForProfileMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage? Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        // Sessions are looked up by remote endpoint, so authentication is tied to the connection's
        // address.
        var session = _sessions.Get(context.RemoteEndPoint);
        if (session is null || !session.IsOperatorAuthenticated)
        {
            _logger.LogWarning("ListEpisodesForProfileReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new Proto.ListEpisodesForProfileResponse { Success = false, ErrorMessage = "Not authenticated" }, 99);
        }

        // Parsing happens only after the authentication check, and a malformed payload makes
        // Google.Protobuf throw here instead of producing an error response.
        var request = Proto.ListEpisodesForProfileRequest.Parser.ParseFrom(context.Payload);
        var result = await _sender.Send(new ListEpisodesForProfileQuery(request.ProfileId, null), context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description reaches the caller.
            return (new Proto.ListEpisodesForProfileResponse { Success = false, ErrorMessage = result.FirstError.Description }, 99);
        }

        var response = new Proto.ListEpisodesForProfileResponse { Success = true };
        foreach (var e in result.Value)
        {
            // Protobuf string fields cannot hold null, so missing optional values become empty
            // strings, and timestamps use the round-trip "O" format.
            response.Episodes.Add(new Proto.ClinicalEpisodeDtoProto
            {
                Id = e.Id,
                ProfileId = e.ProfileId,
                Status = e.Status.ToString(),
                OpenedAt = e.OpenedAt.ToString("O"),
                ClosedAt = e.ClosedAt?.ToString("O") ?? string.Empty,
                OpenReason = e.OpenReason ?? string.Empty,
                CloseSummary = e.CloseSummary ?? string.Empty,
                OriginAppointmentId = e.OriginAppointmentId?.ToString() ?? string.Empty,
            });
        }

        return (response, 99);
    }
}
