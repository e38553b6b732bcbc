/*
 * Sets the HttpClient's default Bearer header from a token, or removes it when the token is null.
 */
using System.Net.Http.Headers;

namespace Lorrenix.Services;

internal static class HttpClientExtensions
{
    internal static void SetBearer(this HttpClient http, string? token)
        => http.DefaultRequestHeaders.Authorization = token is not null ? new("Bearer", token) : null;
}
