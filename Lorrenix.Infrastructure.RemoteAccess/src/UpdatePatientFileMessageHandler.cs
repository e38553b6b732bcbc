/*
 * Saves a whole set of clinical components for a patient file on behalf of a remote client. The
 * handler requires an operator-authenticated session for the caller's endpoint. It parses the
 * protobuf request, deserializes its JSON components and sends an UpdatePatientFileCommand. It
 * then returns either the command's first error or the updated file mapped to protobuf.
 */
using System.Text.Json;
using EntglDb.Network;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles LiteProtocol.MSG_UPDATE_PATIENT_FILE_REQ (94) from LiteClient.
/// Saves the full ClinicalComponents sent by the client.
/// </summary>
internal sealed class UpdatePatientFileMessageHandler : INetworkMessageHandler
{
    private readonly Synaptrix.ISender _sender;
    private readonly LiteSessionStore _sessions;
    private readonly ILogger<UpdatePatientFileMessageHandler> _logger;

    public int MessageType => LiteProtocol.MSG_UPDATE_PATIENT_FILE_REQ;

    public UpdatePatientFileMessageHandler(
        Synaptrix.ISender sender,
        LiteSessionStore sessions,
        ILogger<UpdatePatientFileMessageHandler> logger)
    {
        _sender = sender;
        _sessions = sessions;
        _logger = logger;
    }

    public async Task<(IMessage response, int responseType)> HandleAsync(IMessageHandlerContext context)
    {
        var session = _sessions.Get(context.RemoteEndPoint);
        // A null session and an unauthenticated one are rejected alike, before any payload
        // parsing.
        if (session?.IsOperatorAuthenticated != true)
        {
            _logger.LogWarning("UpdatePatientFileReq from {Remote}: not authenticated", context.RemoteEndPoint);
            return (new UpdatePatientFileResponse { Success = false, ErrorMessage = "Not authenticated" },
                    LiteProtocol.MSG_UPDATE_PATIENT_FILE_RESP);
        }

        var request = UpdatePatientFileRequest.Parser.ParseFrom(context.Payload);

        // A JSON literal null deserializes to null and falls back to ClinicalComponents.Empty, so
        // the command receives empty components instead of null; malformed JSON throws
        // JsonException here.
        var components = JsonSerializer.Deserialize<ClinicalComponents>(request.ComponentsJson)
                         ?? ClinicalComponents.Empty;

        // Both ids are forwarded as the client's raw strings; parsing and checking them is left to
        // the command.
        var result = await _sender.Send(
            new UpdatePatientFileCommand(request.PatientCustomerId, request.ProfileId, components),
            context.CancellationToken);

        if (result.IsError)
        {
            // Only the first error's description is sent back; any further errors are not
            // included.
            return (new UpdatePatientFileResponse { Success = false, ErrorMessage = result.FirstError.Description },
                    LiteProtocol.MSG_UPDATE_PATIENT_FILE_RESP);
        }

        // On success the reply carries the command's resulting file, converted by
        // PatientFileDtoMapper, so the client can replace its local copy.
        return (new UpdatePatientFileResponse { Success = true, File = PatientFileDtoMapper.ToProto(result.Value) },
                LiteProtocol.MSG_UPDATE_PATIENT_FILE_RESP);
    }
}
