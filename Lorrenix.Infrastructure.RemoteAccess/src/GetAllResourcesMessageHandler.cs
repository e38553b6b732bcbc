/*
 * Returns all resources to an authenticated remote operator. The mediator's result is serialized
 * into one JSON string inside the protobuf response instead of typed protobuf items.
 */
using System.Text.Json;
using EntglDb.Network;
using EntglDb.Network.Protocol;
using Google.Protobuf;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using Lorrenix.Infrastructure.RemoteAccess.Proto;
using Synaptrix;

namespace Lorrenix.Infrastructure.RemoteAccess;

internal sealed class GetAllResourcesMessageHandler : INetworkMessageHandler
{
    private readonly ISender _sender;
    private readonly LiteSessionStore _sessions;

    public int MessageType => MT.GetAllResourcesReq;

    public GetAllResourcesMessageHandler(ISender sender, LiteSessionStore sessions)
    {
        _sender   = sender;
        _sessions = sessions;
    }

    public async Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        // A missing session counts as unauthenticated; the Italian message is returned to the
        // client.
        if (_sessions.Get(context.RemoteEndPoint)?.IsOperatorAuthenticated != true)
            return (Fail("Operatore non autenticato."), MT.GetAllResourcesResp);

        var result = await _sender.Send(new GetAllResourcesQuery(false), context.CancellationToken);
        if (result.IsError)
            return (Fail(result.FirstError.Description), MT.GetAllResourcesResp);

        // Default serializer options keep the result's member names as declared, so the client
        // must deserialize against the same shape.
        var json = JsonSerializer.Serialize(result.Value);
        return (new GetAllResourcesResponse { Success = true, ResourcesJson = json }, MT.GetAllResourcesResp);
    }

    private static GetAllResourcesResponse Fail(string msg) =>
        new() { Success = false, ErrorMessage = msg };
}
