/*
 * Requests a leased NAT mapping for a local port and later releases it.
 */
namespace Lorrenix.Application.RemoteAccess;

public interface INatPortManager
{
    Task<NatMappingResult> RequestMappingAsync(int localPort, TimeSpan leaseDuration, CancellationToken ct = default);
    Task ReleaseAsync(int localPort, CancellationToken ct = default);
}
