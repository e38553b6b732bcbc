// Stands in for the EntglDb network library: validates a peer's handshake (node id + token).
namespace EntglDb.Network.Security;

public interface IAuthenticator
{
    Task<bool> ValidateAsync(string nodeId, string token);
}
