/*
 * Opens a patient file under a professional profile for a remote operator. It requires an
 * authenticated operator session on the calling endpoint, decodes the request and turns the
 * profile text into a ProfessionalProfile. It then sends the open command through the ISender and
 * converts the resulting file with PatientFileDtoMapper. Each refusal is returned as an
 * unsuccessful OpenPatientFileRes.
 */
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class OpenPatientFileMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<OpenPatientFileMessageHandler> _logger;

    public int MessageType => (int)CrmSyncMessageType.OpenPatientFileReq;

    public OpenPatientFileMessageHandler(
        ISender sender,
        LiteSessionStore sessions,
        ILogger<OpenPatientFileMessageHandler> logger)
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
            _logger.LogWarning("OpenPatientFileReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new OpenPatientFileResponse { Success = false, ErrorMessage = "Not authenticated" },
                (int)CrmSyncMessageType.OpenPatientFileRes);
        }

        var req = OpenPatientFileRequest.Parser.ParseFrom(context.Payload);

        // Enum.TryParse matches names case-sensitively and also accepts numeric text, so "1"
        // parses. An empty or unknown name is rejected with a message that echoes the received
        // value.
        if (!Enum.TryParse<ProfessionalProfile>(req.Profile, out var profile))
        {
            _logger.LogWarning("OpenPatientFileReq from {Remote}: unknown profile '{Profile}'",
                context.RemoteEndPoint, req.Profile);
            return (new OpenPatientFileResponse { Success = false, ErrorMessage = $"Unknown profile: {req.Profile}" },
                (int)CrmSyncMessageType.OpenPatientFileRes);
        }

        var result = await _sender.Send(
            new OpenPatientFileCommand(req.PatientCustomerId, profile),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description reaches the client.
            return (new OpenPatientFileResponse { Success = false, ErrorMessage = result.FirstError.Description },
                (int)CrmSyncMessageType.OpenPatientFileRes);
        }

        return (new OpenPatientFileResponse
        {
            Success = true,
            File = PatientFileDtoMapper.ToProto(result.Value)
        }, (int)CrmSyncMessageType.OpenPatientFileRes);
    }
}
