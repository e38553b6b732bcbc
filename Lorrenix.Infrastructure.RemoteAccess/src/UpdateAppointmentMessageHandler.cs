/*
 * Answers an appointment-update request from a remote endpoint. It requires an
 * operator-authenticated session, reads an UpdateAppointmentCommand serialized as JSON inside the
 * protobuf request, and dispatches it through ISender. The outcome goes back as an
 * UpdateAppointmentResponse, tagged UpdateAppointmentResp on every path.
 */
using System.Text.Json;
using EntglDb.Network;
using ErrorOr;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.UpdateAppointment;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class UpdateAppointmentMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => (int)ProtoMessageType.UpdateAppointmentReq;

    public UpdateAppointmentMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage Response, int ResponseType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session makes the null-conditional yield null, and null != true, so unknown
        // endpoints are rejected the same way as unauthenticated ones.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), (int)ProtoMessageType.UpdateAppointmentResp);

        var req = UpdateAppointmentRequest.Parser.ParseFrom(context.Payload);
        // The command travels as a JSON string rather than as protobuf fields; a JSON literal null
        // deserializes to null and is caught just below.
        var command = JsonSerializer.Deserialize<UpdateAppointmentCommand>(req.CommandJson);
        if (command is null)
            return (Fail("Payload non valido."), (int)ProtoMessageType.UpdateAppointmentResp);

        var result = await _sender.Send<ErrorOr<Updated>>(command, context.CancellationToken);
        // Only the first error's description reaches the client; any further errors are dropped.
        if (result.IsError)
            return (Fail(result.FirstError.Description), (int)ProtoMessageType.UpdateAppointmentResp);

        return (new UpdateAppointmentResponse { Success = true }, (int)ProtoMessageType.UpdateAppointmentResp);
    }

    private static UpdateAppointmentResponse Fail(string msg)
        => new() { Success = false, ErrorMessage = msg };
}
