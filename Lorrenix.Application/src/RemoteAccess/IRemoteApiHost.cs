/*
 * Remote API host bound to a local port, with running state.
 */
namespace Lorrenix.Application.RemoteAccess;

public interface IRemoteApiHost
{
    Task StartAsync(int localPort, CancellationToken ct = default);
    Task StopAsync(CancellationToken ct = default);
    bool IsRunning { get; }
}
