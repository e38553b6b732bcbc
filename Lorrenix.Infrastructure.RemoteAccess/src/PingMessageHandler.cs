using EntglDb.Network;
using Google.Protobuf;
using Lorrenix.Infrastructure.RemoteAccess.Proto;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Handles Ping requests from companion/mobile clients.
/// Returns a PingResponse containing the current UTC server timestamp.
/// No authentication required.
/// </summary>
internal sealed class PingMessageHandler : INetworkMessageHandler
{
    public int MessageType => 34;

    /// <summary>
    /// Needs no session. Replies with type 35 to request type 34. Ticks are 100-ns units since
    /// 0001-01-01 UTC.
    /// </summary>
    public Task<(IMessage Response, int MessageType)> HandleAsync(IMessageHandlerContext context)
    {
        var response = new PingResponse
        {
            ServerTimestampUtcTicks = DateTimeOffset.UtcNow.Ticks
        };
        return Task.FromResult<(IMessage, int)>((response, 35));
    }
}
