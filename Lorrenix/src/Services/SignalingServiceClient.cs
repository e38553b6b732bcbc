/*
 * Announces this app's public IP and port to the central server and looks up the endpoint
 * registered for an app key, over one HttpClient that uses the authenticated handler. Both calls
 * catch every exception, so callers never see network or parsing failures.
 */
using System.Net.Http.Json;
using Lorrenix.Application.RemoteAccess;

namespace Lorrenix.Services;

/// <summary>
/// Implementazione HTTP di <see cref="ISignalingServiceClient"/>.
/// App-side chiama il server centrale per announce/lookup dell'endpoint della nuvola.
/// </summary>
public sealed class SignalingServiceClient : ISignalingServiceClient
{
    private readonly HttpClient _http;

    public SignalingServiceClient(LicenseServerSettings settings, AuthenticatedHttpHandler handler)
    {
        _http = new HttpClient(handler)
        {
            BaseAddress = new Uri(settings.ServerUrl)
        };
    }

    public async Task AnnounceAsync(Guid appKey, string publicIp, int externalPort, CancellationToken ct = default)
    {
        try
        {
            // The response status is not checked, so a rejected announce looks the same as a
            // successful one.
            await _http.PostAsJsonAsync("/api/remote-access/announce",
                new { AppKey = appKey, PublicIp = publicIp, ExternalPort = externalPort }, ct);
        }
        catch { /* best-effort */ }
    }

    public async Task<(string PublicIp, int? Port)> GetEndpointAsync(Guid appKey, CancellationToken ct = default)
    {
        try
        {
            var response = await _http.GetAsync($"/api/remote-access/endpoint/{appKey}", ct);
            // The tuple's PublicIp can be null despite its non-nullable type, so callers must
            // check it.
            if (!response.IsSuccessStatusCode)
                return (null!, null);

            var dto = await response.Content.ReadFromJsonAsync<EndpointDto>(ct);
            // A JSON null body also yields a null IP and a null port.
            return (dto?.PublicIp!, dto?.ExternalPort);
        }
        catch { return (null!, null); }
    }

    private sealed class EndpointDto
    {
        public string? PublicIp { get; init; }
        public int? ExternalPort { get; init; }
    }
}
