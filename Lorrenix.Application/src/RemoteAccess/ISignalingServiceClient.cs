/*
 * A host announces its public IP and port under an app key for peers to look up, and the token
 * provider supplies credentials and the server URL.
 */
namespace Lorrenix.Application.RemoteAccess;

public interface ISignalingServiceClient
{
    Task AnnounceAsync(Guid appKey, string publicIp, int externalPort, CancellationToken ct = default);
    Task<(string? PublicIp, int? Port)> GetEndpointAsync(Guid appKey, CancellationToken ct = default);
}

public interface ISignalingTokenProvider
{
    string? GetAccessToken();
    string? GetRefreshToken();
    string GetServerBaseUrl();
}
