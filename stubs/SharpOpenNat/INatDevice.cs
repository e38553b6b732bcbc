// Stands in for the SharpOpenNat library: a router found by discovery.
namespace SharpOpenNat;

public interface INatDevice
{
    Task CreatePortMapAsync(Mapping mapping, CancellationToken ct);

    Task DeletePortMapAsync(Mapping mapping, CancellationToken ct);
}
