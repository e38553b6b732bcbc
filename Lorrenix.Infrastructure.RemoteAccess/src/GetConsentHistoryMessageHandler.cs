/*
 * Returns a customer's consent history over the remote protocol. After checking that the
 * endpoint's session is operator-authenticated, it parses the customer id from the protobuf
 * payload and runs GetConsentHistoryQuery. It then copies each returned record, with its nested
 * decisions, into protobuf messages field by field rather than sending JSON. Rejected requests are
 * logged as warnings; query errors are returned without logging.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetConsentHistoryRequest</c> messages from the
/// <c>Lorrenix.RemoteAccess.Client</c> and replies with the consent history
/// for the requested customer.
/// </summary>
internal sealed class GetConsentHistoryMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    /// <summary>
    /// Used only for the not-authenticated warning.
    /// </summary>
    private readonly ILogger<GetConsentHistoryMessageHandler> _logger;

    public int MessageType => (int)MessageType_Lite.GetConsentHistoryReq;

    public GetConsentHistoryMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<GetConsentHistoryMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // Rejects both an unknown endpoint (no session) and a session without an authenticated
        // operator.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("GetConsentHistoryReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new GetConsentHistoryResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)MessageType_Lite.GetConsentHistoryRes);
        }

        // The payload is parsed only after authentication, so an unauthenticated caller's payload
        // is never read.
        var req = GetConsentHistoryRequest.Parser.ParseFrom(context.Payload);
        var result = await _sender.Send(new GetConsentHistoryQuery(req.CustomerId), context.CancellationToken);

        if (result.IsError)
        {
            return (new GetConsentHistoryResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)MessageType_Lite.GetConsentHistoryRes);
        }

        // An empty history yields Success = true with no records, not an error.
        var response = new GetConsentHistoryResponse { Success = true };

        foreach (var record in result.Value)
        {
            // CollectedAt goes out in the round-trip "O" format, which keeps fractional seconds
            // and the offset. Optional values become empty strings because protobuf string fields
            // cannot be set to null, so the client sees "" for both a missing and an empty value.
            var recordProto = new ConsentRecordProto
            {
                Id = record.Id.ToString(),
                CustomerId = record.CustomerId,
                CollectedAt = record.CollectedAt.ToString("O"),
                ContextType = record.ContextType,
                ContextReference = record.ContextReference ?? string.Empty,
                CollectedByOperatorId = record.CollectedByOperatorId?.ToString() ?? string.Empty,
                CollectedByOperatorName = record.CollectedByOperatorName ?? string.Empty,
                Notes = record.Notes ?? string.Empty,
            };

            foreach (var decision in record.Decisions)
            {
                // The decision's ItemId and Category travel as their ToString text.
                recordProto.Decisions.Add(new ConsentDecisionProto
                {
                    ItemId = decision.ItemId.ToString(),
                    Category = decision.Category.ToString(),
                    ItemTitle = decision.ItemTitle,
                    Granted = decision.Granted,
                });
            }

            response.Records.Add(recordProto);
        }

        return (response, (int)MessageType_Lite.GetConsentHistoryRes);
    }
}
