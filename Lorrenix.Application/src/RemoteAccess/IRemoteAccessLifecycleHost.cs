/*
 * Starts remote access synchronously and stops it asynchronously.
 */
namespace Lorrenix.Application.RemoteAccess;

public interface IRemoteAccessLifecycleHost
{
    void Start();
    Task StopAsync();
}
