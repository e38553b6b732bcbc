/*
 * Creates an appointment for an authenticated remote operator by decoding a JSON-encoded command
 * carried in the protobuf request and sending it through the mediator. The reply carries either
 * the new appointment's ID or the description of the first error.
 */
using System.Text.Json;
using EntglDb.Network;
using EntglDb.Network.Protocol;
using ErrorOr;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class CreateAppointmentMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => MT.CreateAppointmentReq;

    public CreateAppointmentMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender   = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session counts as unauthenticated. The Italian messages in this handler are
        // returned to the client as ErrorMessage.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), MT.CreateAppointmentResp);

        var req = CreateAppointmentRequest.Parser.ParseFrom(context.Payload);
        // With default options, JSON property names must match the command's members
        // case-sensitively. Invalid JSON throws, while the literal null yields the null checked
        // next.
        var cmd = JsonSerializer.Deserialize<CreateAppointmentCommand>(req.CommandJson);
        if (cmd is null)
            return (Fail("Payload non valido."), MT.CreateAppointmentResp);

        ErrorOr<Guid> result = await _sender.Send(cmd, context.CancellationToken);
        // Only the first error's description is reported; any further errors are dropped.
        if (result.IsError)
            return (Fail(result.FirstError.Description), MT.CreateAppointmentResp);

        return (new CreateAppointmentResponse { Success = true, Id = result.Value.ToString() }, MT.CreateAppointmentResp);
    }

    private static CreateAppointmentResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
