/*
 * Opens a clinical episode for a patient at a remote operator's request. After checking that the
 * endpoint's session has an authenticated operator, it decodes the protobuf request, normalizes
 * the optional fields and sends the command through the ISender. The created episode is then
 * mapped back into a protobuf DTO. An unauthenticated caller or a command error comes back as an
 * unsuccessful OpenClinicalEpisodeRes.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class OpenClinicalEpisodeMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<OpenClinicalEpisodeMessageHandler> _logger;

    public int MessageType => (int)CrmSyncMessageType.OpenClinicalEpisodeReq;

    public OpenClinicalEpisodeMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<OpenClinicalEpisodeMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        // A missing session fails this check too, because null is not equal to true.
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("OpenClinicalEpisodeReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new OpenClinicalEpisodeResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)CrmSyncMessageType.OpenClinicalEpisodeRes);
        }

        var req = OpenClinicalEpisodeRequest.Parser.ParseFrom(context.Payload);

        // An empty and an unparsable origin appointment ID both become null, so the episode is
        // opened without an origin instead of the request being rejected.
        Guid? originAppointmentId = Guid.TryParse(req.OriginAppointmentId, out var parsed)
            ? parsed
            : null;

        var result = await _sender.Send(
            new OpenClinicalEpisodeCommand(
                req.PatientCustomerId,
                req.ProfileId,
                string.IsNullOrWhiteSpace(req.Reason) ? null : req.Reason,
                originAppointmentId),
            context.CancellationToken);

        if (result.IsError)
        {
            return (new OpenClinicalEpisodeResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)CrmSyncMessageType.OpenClinicalEpisodeRes);
        }

        var ep = result.Value;
        return (new OpenClinicalEpisodeResponse
        {
            Success = true,
            Episode = new ClinicalEpisodeDtoProto
            {
                Id = ep.Id,
                ProfileId = ep.ProfileId,
                Status = ep.Status.ToString(),
                OpenedAt = ep.OpenedAt.ToString("O"),
                ClosedAt = ep.ClosedAt?.ToString("O") ?? string.Empty,
                OpenReason = ep.OpenReason ?? string.Empty,
                CloseSummary = ep.CloseSummary ?? string.Empty,
                OriginAppointmentId = ep.OriginAppointmentId?.ToString() ?? string.Empty
            }
        }, (int)CrmSyncMessageType.OpenClinicalEpisodeRes);
    }
}
