/*
 * Talks to the license server over one HttpClient. Password and refresh-token grants at
 * /connect/token fill the shared TokenSession, and the license, usage, company and invoice calls
 * reuse it. Each of those calls first runs EnsureTokenFreshAsync, which refreshes only when the
 * session reports a stale token, and then copies the access token into the Bearer header. The
 * refresh token is also saved to the optional preferences store, and the constructor loads it back
 * so a later run can refresh without a password. Most API methods return null or false rather than
 * throwing, and a refresh the server rejects clears both the session and the saved token.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Licensing.Model;
using Serilog;

namespace Lorrenix.Services;

public sealed class LicenseServerClient : IAuthService
{
    /// <summary>
    /// The client lives as long as this object, and BaseAddress comes from settings, so every
    /// request path below is relative.
    /// </summary>
    private readonly HttpClient _http;
    private readonly TokenSession _session;
    private readonly LicenseServerSettings _settings;
    /// <summary>
    /// When this is null, no email or token is saved or restored.
    /// </summary>
    private readonly ILoginPreferencesStore? _prefs;

    public LicenseServerClient(TokenSession session, LicenseServerSettings settings, ILoginPreferencesStore? prefs = null)
    {
        _session = session;
        _settings = settings;
        _prefs = prefs;
        _http = new HttpClient { BaseAddress = new Uri(settings.ServerUrl) };

        // Ripristina l'identità dell'ultimo login: email + refresh token cifrato.
        var savedRt = prefs?.LoadRefreshToken();
        // The email is restored only together with a token, and UserId stays unset until
        // TryRefreshAsync reads it from a new access token.
        if (savedRt is not null)
        {
            _session.RefreshToken = savedRt;
            _session.UserEmail = prefs?.LoadLastEmail();
        }
    }

    /// <summary>
    /// This reflects the session, not the file, so it is also true right after a login whose
    /// response carried a refresh token.
    /// </summary>
    public bool HasSavedRefreshToken => _session.RefreshToken is not null;

    public async Task<(bool Ok, string? ErrorMessage)> LoginAsync(string email, string password, CancellationToken ct = default)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password",
            ["client_id"] = _settings.ClientId,
            ["username"] = email,
            ["password"] = password,
            ["scope"] = "openid offline_access licenses"
        });

        HttpResponseMessage resp;
        try
        {
            // Network failures and cancellation both become a false result carrying the exception
            // message, never an exception.
            resp = await _http.PostAsync("/connect/token", form, ct);
        }
        catch (Exception ex)
        {
            return (false, $"Impossibile contattare il server: {ex.Message}");
        }

        if (!resp.IsSuccessStatusCode)
        {
            string? description = null;
            // error_description is preferred, then error; an unreadable body leaves both null, so
            // the generic message is used.
            try { var err = await resp.Content.ReadFromJsonAsync<OidcErrorResponse>(ct); description = err?.ErrorDescription ?? err?.Error; }
            catch { }
            return (false, description ?? "Credenziali non valide.");
        }

        TokenResponse? tok;
        try { tok = await resp.Content.ReadFromJsonAsync<TokenResponse>(ct); }
        catch { return (false, "Risposta del server non valida."); }

        if (tok is null) return (false, "Risposta del server non valida.");

        _session.AccessToken = tok.AccessToken;
        _session.RefreshToken = tok.RefreshToken;
        _session.UserEmail = email;
        // ExpiresAt is set 60 seconds before the real expiry; for example, expires_in 3600 gives
        // an ExpiresAt 3540 seconds from now, and expires_in 0 gives a time already past.
        _session.ExpiresAt = DateTimeOffset.UtcNow.AddSeconds(tok.ExpiresIn - 60);

        // When the response has no refresh token, the previously saved file is left untouched.
        if (tok.RefreshToken is not null)
        {
            _prefs?.SaveRefreshToken(tok.RefreshToken);
        }

        // Estrae la claim sub dal JWT, senza verifica della firma.
        ReadSubClaim(tok.AccessToken, email);

        // Senza claim sub l'isolamento del DB userà l'email come fallback.
        if (_session.UserId is null)
        {
            Log.Warning("Claim sub assente nel JWT per {Email}. L'isolamento del DB userà l'email come fallback.", email);
        }

        return (true, null);
    }

    private void ReadSubClaim(string accessToken, string? email)
    {
        try
        {
            var parts = accessToken.Split('.');
            if (parts.Length == 3)
            {
                // JWT segments are base64url, so the characters are mapped to the standard
                // alphabet and padded with '='. For example, a 22-character segment gets (4 - 22 %
                // 4) % 4 = 2 padding characters, and a length divisible by 4 gets none.
                var padded = parts[1]
                    .Replace('-', '+')
                    .Replace('_', '/');
                padded += new string('=', (4 - padded.Length % 4) % 4);
                var json = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(padded));
                using var doc = JsonDocument.Parse(json);
                // A missing sub leaves UserId as it was; a malformed token, or a sub that is not a
                // string, ends in the catch and is only logged.
                if (doc.RootElement.TryGetProperty("sub", out var subEl))
                    _session.UserId = subEl.GetString();
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Impossibile estrarre la claim sub dal JWT per {Email}.", email);
        }
    }

    public async Task<bool> TryRefreshAsync(CancellationToken ct = default)
    {
        if (_session.RefreshToken is null) return false;

        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "refresh_token",
            ["client_id"] = _settings.ClientId,
            ["refresh_token"] = _session.RefreshToken!
        });

        try
        {
            var resp = await _http.PostAsync("/connect/token", form, ct);
            if (!resp.IsSuccessStatusCode)
            {
                // Any non-success status clears both the saved file and the session, so the next
                // construction restores nothing.
                _prefs?.ClearRefreshToken();
                _session.Clear();
                return false;
            }
            var tok = await resp.Content.ReadFromJsonAsync<TokenResponse>(ct);
            if (tok is null)
            {
                _prefs?.ClearRefreshToken();
                _session.Clear();
                return false;
            }
            _session.AccessToken = tok.AccessToken;
            // An auto-login has no sub yet: it is read from the refreshed token, as at sign-in.
            if (_session.UserId is null) ReadSubClaim(tok.AccessToken, _session.UserEmail);
            // The old refresh token is kept when the server does not issue a new one, and
            // whichever token is current is then saved.
            _session.RefreshToken = tok.RefreshToken ?? _session.RefreshToken;
            _session.ExpiresAt = DateTimeOffset.UtcNow.AddSeconds(tok.ExpiresIn - 60);

            if (_session.RefreshToken is not null)
            {
                _prefs?.SaveRefreshToken(_session.RefreshToken);
            }

            return true;
        }
        catch { return false; }
    }

    public async Task<(bool Success, string? Error)> ActivateLicenseAsync(Guid licenseId, string machineId, CancellationToken ct = default)
    {
        // The request is sent whatever the refresh outcome, and the server's answer decides the
        // result.
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        var resp = await _http.PostAsJsonAsync($"/api/licenses/{licenseId}/activate", new { machineId }, ct);
        if (resp.IsSuccessStatusCode) return (true, null);
        // Exceptions thrown by the POST itself are not caught in this method and reach the caller.
        var error = await ReadErrorAsync(resp, ct);
        return (false, error);
    }

    public async Task<(bool Success, string? Error)> TransferLicenseAsync(Guid licenseId, string machineId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        var resp = await _http.PostAsJsonAsync($"/api/licenses/{licenseId}/transfer", new { machineId }, ct);
        if (resp.IsSuccessStatusCode) return (true, null);
        var error = await ReadErrorAsync(resp, ct);
        return (false, error);
    }

    public async Task<SignedLicense?> GetSignedLicenseAsync(Guid licenseId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        var resp = await _http.GetAsync($"/api/licenses/{licenseId}/signed", ct);
        // Only success responses are parsed; any other status returns null without reading the
        // body.
        if (!resp.IsSuccessStatusCode) return null;
        try
        {
            var dto = await resp.Content.ReadFromJsonAsync<SignedLicenseDto>(ct);
            if (dto is null) return null;
            return new SignedLicense { PayloadJson = dto.PayloadJson, Signature = dto.Signature };
        }
        catch { return null; }
    }

    public async Task<SignedLicense?> ActivateOrGetMyLicenseAsync(string machineId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();

        try
        {
            var resp = await _http.PostAsJsonAsync("/api/licenses/mine/activate", new { machineId }, ct);
            // A non-success status, an empty body and an unreadable body all map to null.
            if (!resp.IsSuccessStatusCode) return null;

            var dto = await resp.Content.ReadFromJsonAsync<SignedLicenseDto>(ct);
            if (dto is null) return null;

            return new SignedLicense
            {
                PayloadJson = dto.PayloadJson,
                Signature = dto.Signature
            };
        }
        catch { return null; }
    }

    public async Task<SignedLicense?> ActivateOrGetMyLicenseForCompanyAsync(Guid cloudCompanyId, string machineId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();

        try
        {
            var resp = await _http.PostAsJsonAsync(
                $"/api/licenses/mine/activate/company/{cloudCompanyId}", new { machineId }, ct);
            if (!resp.IsSuccessStatusCode) return null;

            var dto = await resp.Content.ReadFromJsonAsync<SignedLicenseDto>(ct);
            if (dto is null) return null;

            return new SignedLicense { PayloadJson = dto.PayloadJson, Signature = dto.Signature };
        }
        catch { return null; }
    }

    public async Task PostModuleUsageAsync(string machineId, string[] activeModules, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            // The response status is ignored; only exceptions are swallowed.
            await _http.PostAsJsonAsync(
                "/api/licenses/mine/usage",
                new { machineId, activeModules },
                ct);
        }
        catch { /* telemetria best-effort */ }
    }

    public async Task PostModuleUsageForCompanyAsync(Guid cloudCompanyId, string machineId, string[] activeModules, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            await _http.PostAsJsonAsync(
                $"/api/licenses/mine/usage/company/{cloudCompanyId}",
                new { machineId, activeModules },
                ct);
        }
        catch { /* telemetria best-effort */ }
    }

    public async Task<List<CloudCompanyDto>?> GetMyCompaniesAsync(CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            var resp = await _http.GetAsync("/api/users/me/companies", ct);
            if (!resp.IsSuccessStatusCode) return null;
            return await resp.Content.ReadFromJsonAsync<List<CloudCompanyDto>>(ct);
        }
        catch { return null; }
    }

    public async Task<int?> GetCompanyCreditsAsync(Guid cloudCompanyId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            var resp = await _http.GetAsync($"/api/companies/{cloudCompanyId}", ct);
            if (!resp.IsSuccessStatusCode) return null;
            var dto = await resp.Content.ReadFromJsonAsync<CreditsOnlyDto>(ct);
            // Both credit methods fetch the same company resource and read a different field;
            // because the DTO uses int, a field missing from the JSON reads as 0, not null.
            return dto?.InvoiceCredits;
        }
        catch { return null; }
    }

    public async Task<int?> GetCompanySignatureCreditsAsync(Guid cloudCompanyId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            var resp = await _http.GetAsync($"/api/companies/{cloudCompanyId}", ct);
            if (!resp.IsSuccessStatusCode) return null;
            var dto = await resp.Content.ReadFromJsonAsync<CreditsOnlyDto>(ct);
            return dto?.SignatureCredits;
        }
        catch { return null; }
    }

    private sealed class CreditsOnlyDto
    {
        [JsonPropertyName("invoiceCredits")]
        public int InvoiceCredits { get; init; }

        [JsonPropertyName("signatureCredits")]
        public int SignatureCredits { get; init; }
    }

    public async Task<SentInvoicesStatusResponse?> GetSentInvoicesStatusAsync(Guid cloudCompanyId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            var resp = await _http.GetAsync($"/api/invoices/sent/{cloudCompanyId}", ct);
            if (!resp.IsSuccessStatusCode) return null;
            return await resp.Content.ReadFromJsonAsync<SentInvoicesStatusResponse>(ct);
        }
        catch { return null; }
    }

    public async Task<SentInvoiceStatusDto?> GetInvoiceStatusAsync(Guid cloudCompanyId, long externalId, CancellationToken ct = default)
    {
        await EnsureTokenFreshAsync(ct);
        SetBearer();
        try
        {
            var resp = await _http.GetAsync($"/api/invoices/status/{cloudCompanyId}/{externalId}", ct);
            if (!resp.IsSuccessStatusCode) return null;
            return await resp.Content.ReadFromJsonAsync<SentInvoiceStatusDto>(ct);
        }
        catch { return null; }
    }

    /// <summary>
    /// The shared default header is overwritten on every call, so the latest session token is sent;
    /// a null token removes the header.
    /// </summary>
    private void SetBearer()
        => _http.DefaultRequestHeaders.Authorization = _session.AccessToken is not null
            ? new AuthenticationHeaderValue("Bearer", _session.AccessToken)
            : null;

    private async Task EnsureTokenFreshAsync(CancellationToken ct)
    {
        // The refresh result is ignored, so on failure the caller goes on with the stale or
        // cleared token.
        if (!_session.IsTokenFresh)
            await TryRefreshAsync(ct);
    }

    private static async Task<string?> ReadErrorAsync(HttpResponseMessage resp, CancellationToken ct)
    {
        try
        {
            // A string error property in a JSON object body is returned. A non-JSON body, a body
            // that is not an object, or an error that is not a string all fall through to the HTTP
            // reason phrase.
            var doc = await resp.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>(ct);
            if (doc.TryGetProperty("error", out var errEl))
                return errEl.GetString();
        }
        catch { }
        return resp.ReasonPhrase;
    }

    /// <summary>
    /// AccessToken defaults to empty, so a body without access_token gives the session an empty
    /// token rather than null.
    /// </summary>
    private sealed class TokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; init; } = string.Empty;

        [JsonPropertyName("refresh_token")]
        public string? RefreshToken { get; init; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; init; }
    }

    private sealed class OidcErrorResponse
    {
        [JsonPropertyName("error")]
        public string? Error { get; init; }

        [JsonPropertyName("error_description")]
        public string? ErrorDescription { get; init; }
    }

    /// <summary>
    /// Missing fields become empty strings, which the license methods copy into SignedLicense
    /// unchanged.
    /// </summary>
    private sealed class SignedLicenseDto
    {
        [JsonPropertyName("payloadJson")]
        public string PayloadJson { get; init; } = string.Empty;

        [JsonPropertyName("signature")]
        public string Signature { get; init; } = string.Empty;
    }
}
