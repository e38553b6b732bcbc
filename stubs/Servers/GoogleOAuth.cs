// Stands in for Google OAuth 2.0 (https://oauth2.googleapis.com) as the device flow of
// GoogleDeviceAuthFlowService calls it: POST /device/code and POST /token (device_code and
// refresh_token grants). The user "approves" on their own: the first poll of a device code answers
// authorization_pending, the next one issues tokens. Prefix /google-oauth.
using System.Security.Cryptography;

namespace Lorrenix.Stubs.Servers;

/// <summary>
/// Any non-empty client_id and client_secret pass, the scope in a token answer is always the
/// calendar scope whatever was requested, and refresh tokens never expire or get revoked; Google
/// checks the client credentials and returns the scope it granted.
/// </summary>
internal static class GoogleOAuth
{
    private const int AccessTokenSeconds = 3599;
    private const int DeviceCodeSeconds = 1800;
    private static readonly object Gate = new();
    private static readonly Dictionary<string, DeviceCode> DeviceCodes = [];
    private static readonly Dictionary<string, DateTimeOffset> AccessTokens = [];
    private static readonly HashSet<string> RefreshTokens = [];

    private sealed class DeviceCode
    {
        public string UserCode = "";
        public DateTimeOffset ExpiresAt;
        public int Polls;
    }

    public static void MapGoogleOAuth(this WebApplication app)
    {
        var g = app.MapGroup("/google-oauth");

        g.MapPost("/device/code", async (HttpRequest req) =>
        {
            var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
            if (string.IsNullOrEmpty(form?["client_id"])) return Error("invalid_client", 401);
            if (string.IsNullOrEmpty(form["scope"])) return Error("invalid_scope", 400);
            var code = new DeviceCode
            {
                UserCode = $"{RandomLetters(4)}-{RandomLetters(4)}",
                ExpiresAt = DateTimeOffset.UtcNow.AddSeconds(DeviceCodeSeconds)
            };
            var deviceCode = "AH-" + Token(24);
            lock (Gate) DeviceCodes[deviceCode] = code;
            return Results.Json(new
            {
                device_code = deviceCode,
                user_code = code.UserCode,
                verification_url = $"{req.Scheme}://{req.Host}/google-oauth/device",
                expires_in = DeviceCodeSeconds,
                interval = 1
            });
        });

        g.MapGet("/device", () => Results.Content(
            "<html><body><p>Codice approvato: torna all'applicazione.</p></body></html>", "text/html; charset=utf-8"));

        g.MapPost("/token", async (HttpRequest req) =>
        {
            var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
            if (form is null) return Error("invalid_request", 400);
            if (string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                return Error("invalid_client", 401);
            lock (Gate)
            {
                switch (form["grant_type"].ToString())
                {
                    case "urn:ietf:params:oauth:grant-type:device_code":
                        if (!DeviceCodes.TryGetValue(form["device_code"].ToString(), out var code))
                            return Error("invalid_grant", 400);
                        if (code.ExpiresAt < DateTimeOffset.UtcNow)
                        {
                            DeviceCodes.Remove(form["device_code"].ToString());
                            return Error("expired_token", 400);
                        }
                        // Polling faster than the interval never yields slow_down, which Google
                        // returns when a device polls too often.
                        if (code.Polls++ == 0) return Error("authorization_pending", 428);
                        DeviceCodes.Remove(form["device_code"].ToString());
                        var refresh = "1//" + Token(32);
                        RefreshTokens.Add(refresh);
                        return Tokens(refresh);
                    case "refresh_token":
                        return RefreshTokens.Contains(form["refresh_token"].ToString())
                            ? Tokens(null)
                            : Error("invalid_grant", 400);
                    default:
                        return Error("unsupported_grant_type", 400);
                }
            }
        });
    }

    /// <summary>True for an access token issued here that has not expired.</summary>
    internal static bool IsValid(string? accessToken)
    {
        lock (Gate)
            return accessToken is not null && AccessTokens.TryGetValue(accessToken, out var exp) && exp > DateTimeOffset.UtcNow;
    }

    private static IResult Tokens(string? refreshToken)
    {
        var access = "ya29." + Token(32);
        AccessTokens[access] = DateTimeOffset.UtcNow.AddSeconds(AccessTokenSeconds);
        // Like Google, a refresh answer carries no new refresh token.
        return refreshToken is null
            ? Results.Json(new { access_token = access, expires_in = AccessTokenSeconds, scope = "https://www.googleapis.com/auth/calendar", token_type = "Bearer" })
            : Results.Json(new { access_token = access, expires_in = AccessTokenSeconds, refresh_token = refreshToken, scope = "https://www.googleapis.com/auth/calendar", token_type = "Bearer" });
    }

    private static IResult Error(string error, int status) => Results.Json(new { error }, statusCode: status);

    private static string Token(int bytes) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static string RandomLetters(int n) =>
        new(Enumerable.Range(0, n).Select(_ => (char)('A' + RandomNumberGenerator.GetInt32(26))).ToArray());
}
