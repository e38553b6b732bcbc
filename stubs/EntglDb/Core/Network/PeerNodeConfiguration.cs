// Stands in for the EntglDb network library: the node identity, listen port and auth token.
namespace EntglDb.Core.Network;

public class PeerNodeConfiguration
{
    public string NodeId { get; set; } = string.Empty;

    public int TcpPort { get; set; }

    public string AuthToken { get; set; } = string.Empty;
}
