// Stands in for the EntglDb network library: one received message as a handler sees it.
using System.Net;

namespace EntglDb.Network;

public interface IMessageHandlerContext
{
    /// <summary>The protobuf payload of the request frame.</summary>
    byte[] Payload { get; }

    /// <summary>The peer's endpoint; the same for every message of one connection.</summary>
    EndPoint RemoteEndPoint { get; }

    CancellationToken CancellationToken { get; }
}

internal sealed record MessageHandlerContext(
    byte[] Payload, EndPoint RemoteEndPoint, CancellationToken CancellationToken) : IMessageHandlerContext;
