// Stands in for the EntglDb network library: the TCP server peers connect to.
using System.Net;

namespace EntglDb.Network;

public interface ISyncServer
{
    /// <summary>The bound endpoint while the server listens; null when stopped.</summary>
    EndPoint? ListeningEndpoint { get; }

    /// <summary>Binds the port of the current node configuration and starts accepting peers.</summary>
    Task Start();

    /// <summary>Stops listening and closes the open connections. Does nothing when stopped.</summary>
    Task Stop();
}
