// Stands in for the SharpOpenNat library: a port mapping to open or close on a router.
namespace SharpOpenNat;

public enum Protocol
{
    Tcp,
    Udp
}

public class Mapping
{
    public Mapping(Protocol protocol, int privatePort, int publicPort)
        : this(protocol, privatePort, publicPort, 0, string.Empty)
    {
    }

    public Mapping(Protocol protocol, int privatePort, int publicPort, int lifetimeSeconds, string description)
    {
        Protocol = protocol;
        PrivatePort = privatePort;
        PublicPort = publicPort;
        LifetimeSeconds = lifetimeSeconds;
        Description = description;
    }

    public Protocol Protocol { get; }

    public int PrivatePort { get; }

    public int PublicPort { get; }

    public int LifetimeSeconds { get; }

    public string Description { get; }
}
