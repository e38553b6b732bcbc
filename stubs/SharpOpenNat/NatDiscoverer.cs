// Stands in for the SharpOpenNat library: router discovery. This stand-in talks to no router:
// discovery finds no device, so callers take their "no router" path (reachable on the LAN only).
namespace SharpOpenNat;

public enum PortMapper
{
    Pmp,
    Upnp
}

public static class OpenNat
{
    public static NatDiscoverer Discoverer { get; } = new();
}

public sealed class NatDiscoverer
{
    /// <exception cref="NatDeviceNotFoundException">Always: no device is ever found.</exception>
    public Task<INatDevice> DiscoverDeviceAsync(PortMapper portMapper, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        return Task.FromException<INatDevice>(new NatDeviceNotFoundException(
            $"No NAT device found via {portMapper}."));
    }
}

public class NatDeviceNotFoundException : Exception
{
    public NatDeviceNotFoundException()
    {
    }

    public NatDeviceNotFoundException(string message) : base(message)
    {
    }
}
