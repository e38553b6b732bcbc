/*
 * Serves one patient file by id to remote clients. It checks that the calling endpoint's session
 * is operator-authenticated, parses the patient customer id and the profile id from the payload,
 * and runs GetPatientFileByIdQuery. Converting the result to protobuf is left to
 * PatientFileDtoMapper.ToProto.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Queries.GetPatientFile;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles <c>GetPatientFileByIdRequest</c> messages from the <c>Lorrenix.RemoteAccess.Client</c>
/// and replies with the full patient file detail.
/// </summary>
internal sealed class GetPatientFileByIdMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<GetPatientFileByIdMessageHandler> _logger;

    public int MessageType => (int)MessageType_Lite.GetPatientFileByIdReq;

    public GetPatientFileByIdMessageHandler(ISender sender, LiteSessionStore sessions, ILogger<GetPatientFileByIdMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage? Response, int ResponseMessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session counts as unauthenticated. The rejection is logged with the remote
        // endpoint, and the payload is never parsed.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("GetPatientFileByIdReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new GetPatientFileByIdResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)MessageType_Lite.GetPatientFileByIdRes);
        }

        var req = GetPatientFileByIdRequest.Parser.ParseFrom(context.Payload);
        // Both ids are passed to the query as received; this handler does not validate them.
        var result = await _sender.Send(new GetPatientFileByIdQuery(req.PatientCustomerId, req.ProfileId), context.CancellationToken);

        if (result.IsError)
        {
            // On error only the first error description is returned, and nothing is logged, unlike
            // the authentication failure.
            return (new GetPatientFileByIdResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)MessageType_Lite.GetPatientFileByIdRes);
        }

        return (new GetPatientFileByIdResponse
        {
            Success = true,
            File = PatientFileDtoMapper.ToProto(result.Value),
        }, (int)MessageType_Lite.GetPatientFileByIdRes);
    }
}
