/*
 * Sends the signed-in user's support requests to the vendor server through an HttpClient built on
 * the injected handler, with paths resolved against the configured server URL. Create and reply
 * turn a non-success status into an ErrorOr error through ToErrorAsync, and a transport or JSON
 * failure into Support.Unreachable. The reads go through GetAsync, which gives null on any
 * non-success status, network or JSON failure; the notifications read turns that null into an
 * empty list. The mark-read calls send an empty POST and ignore the response.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ErrorOr;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;

namespace Lorrenix.Services;

/// <summary>
/// Support desk of the vendor server (/api/support/...): the signed-in user's tickets, replies and
/// notifications. Create and reply report failures as ErrorOr; the reads return null on failure.
/// </summary>
public sealed class SupportServerClient : ISupportServerClient
{
    private readonly HttpClient _http;

    /// <summary>
    /// Case-insensitive matching lets a JSON name such as "subject" bind to a Subject property.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true
    };

    public SupportServerClient(LicenseServerSettings settings, AuthenticatedHttpHandler handler)
    {
        _http = new HttpClient(handler) { BaseAddress = new Uri(settings.ServerUrl) };
    }

    public async Task<ErrorOr<SupportTicketCreatedDto>> CreateTicketAsync(
        string subject, string category, string message, CancellationToken ct = default)
    {
        // Only HttpRequestException and JsonException are caught; cancellation and other
        // exceptions reach the caller.
        try
        {
            using var resp = await _http.PostAsJsonAsync("/api/support/tickets",
                new { subject, category, message }, ct);
            if (!resp.IsSuccessStatusCode)
                return await ToErrorAsync(resp, ct);

            // A body of literal null deserialises to null and is reported as InvalidResponse, not
            // as success.
            var created = await resp.Content.ReadFromJsonAsync<SupportTicketCreatedDto>(JsonOpts, ct);
            return created is null
                ? Error.Failure("Support.InvalidResponse", "Risposta server non valida.")
                : created;
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException)
        {
            return Error.Failure("Support.Unreachable", $"Impossibile contattare il server: {ex.Message}");
        }
    }

    public async Task<SupportTicketPageDto> GetTicketsAsync(int page = 1, CancellationToken ct = default)
        => (await GetAsync<SupportTicketPageDto>($"/api/support/tickets?page={page}", ct))!;

    public async Task<SupportTicketDetailDto> GetTicketAsync(Guid id, CancellationToken ct = default)
        => (await GetAsync<SupportTicketDetailDto>($"/api/support/tickets/{id}", ct))!;

    public async Task<ErrorOr<Updated>> AddMessageAsync(Guid ticketId, string body, CancellationToken ct = default)
    {
        try
        {
            using var resp = await _http.PostAsJsonAsync($"/api/support/tickets/{ticketId}/messages",
                new { body }, ct);
            if (!resp.IsSuccessStatusCode)
                return await ToErrorAsync(resp, ct);
            // Success is judged by the status code alone; the response body is not read.
            return Result.Updated;
        }
        catch (HttpRequestException ex)
        {
            return Error.Failure("Support.Unreachable", $"Impossibile contattare il server: {ex.Message}");
        }
    }

    /// <summary>
    /// The flag is written as lowercase text because bool.ToString gives "True" or "False". Because
    /// a failed read becomes an empty list, a caller cannot tell a failure from no notifications.
    /// </summary>
    public async Task<List<SupportNotificationDto>> GetNotificationsAsync(bool onlyUnread = true, CancellationToken ct = default)
        => await GetAsync<List<SupportNotificationDto>>(
               $"/api/support/notifications?onlyUnread={(onlyUnread ? "true" : "false")}", ct)
           ?? [];

    public async Task MarkReadAsync(Guid notificationId, CancellationToken ct = default)
    {
        // The status is not checked, and an HttpRequestException is not caught here.
        using var resp = await _http.PostAsync($"/api/support/notifications/{notificationId}/read", null, ct);
    }

    public async Task MarkAllReadAsync(CancellationToken ct = default)
    {
        using var resp = await _http.PostAsync("/api/support/notifications/read-all", null, ct);
    }

    private async Task<T?> GetAsync<T>(string path, CancellationToken ct) where T : class
    {
        try
        {
            using var resp = await _http.GetAsync(path, ct);
            if (!resp.IsSuccessStatusCode) return null;
            return await resp.Content.ReadFromJsonAsync<T>(JsonOpts, ct);
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// 400 carries the server's message as a validation error, 404 a not-found; the rest falls
    /// back to the HTTP status.
    /// </summary>
    private static async Task<Error> ToErrorAsync(HttpResponseMessage resp, CancellationToken ct)
    {
        string? message = null;
        // The bare catch also swallows a non-JSON or empty body, leaving message null.
        try { message = (await resp.Content.ReadFromJsonAsync<ErrorBody>(JsonOpts, ct))?.Error; }
        catch { }
        // For example, a 503 with an HTML body gives "Server error 503".
        message ??= $"Server error {(int)resp.StatusCode}";
        // For example, a 400 with {"error":"x"} becomes Validation "Support.Invalid" with message
        // x, and a 500 becomes Failure "Support.Failed".
        return resp.StatusCode switch
        {
            System.Net.HttpStatusCode.BadRequest => Error.Validation("Support.Invalid", message),
            System.Net.HttpStatusCode.NotFound => Error.NotFound("Support.NotFound", message),
            _ => Error.Failure("Support.Failed", message)
        };
    }

    private sealed record ErrorBody([property: JsonPropertyName("error")] string? Error);
}
