/*
 * Runs Google's OAuth device authorization flow with HTTP form posts. RequestDeviceCodeAsync gets
 * a device code and the user code to show, PollForTokenAsync exchanges the device code for tokens
 * once the user confirms, and RefreshTokenAsync renews an access token. Every request address goes
 * through Url, so options can redirect the OAuth base address. Each method catches every
 * exception, including cancellation, and returns an ErrorOr failure instead of throwing, logging
 * it first.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

/// <summary>
/// Implementa il Device Authorization Grant di Google.
/// L'utente inserisce il codice mostrato nella pagina di verifica; l'app interroga l'endpoint token fino alla conferma.
/// </summary>
public sealed class GoogleDeviceAuthFlowService : IGoogleDeviceAuthFlow
{
    private const string DeviceCodeEndpoint = "https://oauth2.googleapis.com/device/code";
    private const string TokenEndpoint = "https://oauth2.googleapis.com/token";
    /// <summary>
    /// Both endpoint constants must begin with this value, because Url cuts its length off the
    /// endpoint to get the path. TokenEndpoint minus this prefix leaves "/token", which Url appends
    /// to OAuthBaseUrl after trimming its trailing slashes.
    /// </summary>
    private const string DefaultBaseUrl = "https://oauth2.googleapis.com";
    private const string Scope = "https://www.googleapis.com/auth/calendar";

    private readonly HttpClient _http;
    private readonly IOptions<GoogleOAuthOptions> _opts;
    private readonly ILogger<GoogleDeviceAuthFlowService> _logger;

    public GoogleDeviceAuthFlowService(
        HttpClient http,
        IOptions<GoogleOAuthOptions> opts,
        ILogger<GoogleDeviceAuthFlowService> logger)
    {
        _http   = http;
        _opts   = opts;
        _logger = logger;
    }

    /// <summary>
    /// The endpoint on the base address set in GoogleOAuthOptions.OAuthBaseUrl, else Google's own.
    /// </summary>
    private string Url(string endpoint) =>
        string.IsNullOrWhiteSpace(_opts.Value.OAuthBaseUrl)
            ? endpoint
            : _opts.Value.OAuthBaseUrl.TrimEnd('/') + endpoint[DefaultBaseUrl.Length..];

    /// <summary>
    /// Sends only client_id and scope, with no client secret at this step. A non-success status is
    /// logged with the response body and returned as oauth.device_code_failed, carrying the numeric
    /// status.
    /// </summary>
    public async Task<ErrorOr<DeviceAuthorizationResult>> RequestDeviceCodeAsync(
        CancellationToken cancellationToken = default)
    {
        try
        {
            using var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string,string>("client_id", _opts.Value.ClientId),
                new KeyValuePair<string,string>("scope", Scope),
            });
            using var resp = await _http.PostAsync(Url(DeviceCodeEndpoint), content, cancellationToken);
            var body = await resp.Content.ReadAsStringAsync(cancellationToken);
            if (!resp.IsSuccessStatusCode)
            {
                _logger.LogWarning("Google device code request failed: {Status} {Body}", resp.StatusCode, body);
                return Error.Failure("oauth.device_code_failed",
                    $"Google ha rifiutato la richiesta ({(int)resp.StatusCode}).");
            }

            // device_code, user_code and expires_in are required: if one is missing, GetProperty
            // throws and the catch turns it into oauth.device_code_failed. verification_url falls
            // back to Google's device page, and interval falls back to 5 seconds.
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            return new DeviceAuthorizationResult(
                DeviceCode:      root.GetProperty("device_code").GetString() ?? string.Empty,
                UserCode:        root.GetProperty("user_code").GetString() ?? string.Empty,
                VerificationUrl: root.TryGetProperty("verification_url", out var v) ? v.GetString() ?? "https://www.google.com/device" : "https://www.google.com/device",
                ExpiresInSeconds: root.GetProperty("expires_in").GetInt32(),
                IntervalSeconds:  root.TryGetProperty("interval", out var iv) ? iv.GetInt32() : 5);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore richiesta device code Google.");
            return Error.Failure("oauth.device_code_failed", ex.Message);
        }
    }

    /// <summary>
    /// Each call makes a single token request, so repeating it until the user confirms is up to the
    /// caller.
    /// </summary>
    public async Task<ErrorOr<TokenResult>> PollForTokenAsync(
        string deviceCode, CancellationToken cancellationToken = default)
    {
        try
        {
            using var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string,string>("client_id", _opts.Value.ClientId),
                new KeyValuePair<string,string>("client_secret", _opts.Value.ClientSecret),
                new KeyValuePair<string,string>("device_code", deviceCode),
                new KeyValuePair<string,string>("grant_type", "urn:ietf:params:oauth:grant-type:device_code"),
            });
            using var resp = await _http.PostAsync(Url(TokenEndpoint), content, cancellationToken);
            var body = await resp.Content.ReadAsStringAsync(cancellationToken);
            // The body is parsed before the status is checked because error replies are read for
            // their error field below. A body that is not JSON throws and ends in
            // oauth.poll_failed.
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;

            if (resp.IsSuccessStatusCode)
            {
                var accessToken  = root.GetProperty("access_token").GetString() ?? string.Empty;
                // A response without refresh_token yields an empty string rather than a failure.
                var refreshToken = root.TryGetProperty("refresh_token", out var rt) ? rt.GetString() ?? string.Empty : string.Empty;
                var expiresIn    = root.GetProperty("expires_in").GetInt32();
                // The expiry is set 60 seconds earlier than reported, so the token is seen as
                // stale before it truly lapses. expires_in 3600 gives now plus 3540 seconds, and a
                // value under 60 gives a time already past.
                var expiry       = DateTimeOffset.UtcNow.AddSeconds(expiresIn - 60);
                return new TokenResult(accessToken, refreshToken, expiry);
            }

            // Errori semantici durante polling
            if (root.TryGetProperty("error", out var errProp))
            {
                var err = errProp.GetString() ?? "unknown";
                // The four device-flow states come back as Validation errors. Any other code
                // becomes a Failure whose code is "oauth." plus the server's code and whose
                // description is the raw body.
                return err switch
                {
                    "authorization_pending" => Error.Validation("oauth.authorization_pending", "Utente non ha ancora confermato."),
                    "slow_down"            => Error.Validation("oauth.slow_down", "Ridurre frequenza di polling."),
                    "expired_token"        => Error.Validation("oauth.expired_token", "Codice scaduto."),
                    "access_denied"        => Error.Validation("oauth.access_denied", "Utente ha rifiutato l'autorizzazione."),
                    _                      => Error.Failure("oauth." + err, body),
                };
            }
            // Reached for a non-success reply that has no error field.
            return Error.Failure("oauth.unknown", body);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore polling token Google.");
            return Error.Failure("oauth.poll_failed", ex.Message);
        }
    }

    /// <summary>
    /// Uses the refresh_token grant. On failure the response body is logged and also returned as
    /// the error description.
    /// </summary>
    public async Task<ErrorOr<TokenResult>> RefreshTokenAsync(
        string refreshToken, CancellationToken cancellationToken = default)
    {
        try
        {
            using var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string,string>("client_id", _opts.Value.ClientId),
                new KeyValuePair<string,string>("client_secret", _opts.Value.ClientSecret),
                new KeyValuePair<string,string>("refresh_token", refreshToken),
                new KeyValuePair<string,string>("grant_type", "refresh_token"),
            });
            using var resp = await _http.PostAsync(Url(TokenEndpoint), content, cancellationToken);
            var body = await resp.Content.ReadAsStringAsync(cancellationToken);
            if (!resp.IsSuccessStatusCode)
            {
                _logger.LogWarning("Refresh token Google fallito: {Status} {Body}", resp.StatusCode, body);
                return Error.Failure("oauth.refresh_failed", body);
            }
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            var accessToken      = root.GetProperty("access_token").GetString() ?? string.Empty;
            // When the reply omits refresh_token or it is null, the token passed in is kept, so
            // the result carries the previous token rather than an empty one.
            var newRefresh       = root.TryGetProperty("refresh_token", out var rt) ? rt.GetString() ?? refreshToken : refreshToken;
            var expiresIn        = root.GetProperty("expires_in").GetInt32();
            // Same 60-second early expiry as in polling.
            var expiry           = DateTimeOffset.UtcNow.AddSeconds(expiresIn - 60);
            return new TokenResult(accessToken, newRefresh, expiry);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore refresh token Google.");
            return Error.Failure("oauth.refresh_failed", ex.Message);
        }
    }
}
