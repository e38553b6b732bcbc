/*
 * Bridges application-layer interfaces to the Avalonia UI and to the license server over HTTP. The
 * two window-based services share one pattern: build a view model and window, wire the view
 * model's events and the window's Closed event to a TaskCompletionSource, show the window modally
 * over the main window, and return the first result recorded. The privacy e-signature client
 * starts a request by posting customer data with an optional PDF, then polls its status and
 * downloads the document by request id. Send failures and non-success statuses come back as a
 * false flag with a message.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Infrastructure.Presentation.Views.Operators;
using Synaptrix;

namespace Lorrenix.Services;

// ── Modulo Operatori ──────────────────────────────────────────────────────────

/// <summary>
/// Setup al volo per moduli che richiedono configurazione runtime aggiuntiva
/// oltre alla licenza. Oggi gestisce il modulo Operators.
/// </summary>
internal sealed class ModuleActivationInterceptor : IModuleActivationInterceptor
{
    private readonly ISender _sender;
    public ModuleActivationInterceptor(ISender sender) => _sender = sender;

    /// <summary>
    /// Only Operators needs setup; for any other module RunActivationAsync returns false without
    /// showing UI.
    /// </summary>
    public bool RequiresSetup(LorrenixModule module) => module == LorrenixModule.Operators;

    public Task<bool> RunActivationAsync(LorrenixModule module) => module switch
    {
        LorrenixModule.Operators => RunOperatorsActivationAsync(),
        _ => Task.FromResult(false)
    };

    private async Task<bool> RunOperatorsActivationAsync()
    {
        // A modal needs an owner, so without a classic desktop lifetime and a main window,
        // activation reports false.
        if (Avalonia.Application.Current?.ApplicationLifetime
                is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
            return false;

        var vm = new OperatorActivationSetupViewModel(_sender);
        var window = new OperatorActivationSetupWindow { DataContext = vm };
        var tcs = new TaskCompletionSource<bool>();

        // TrySetResult keeps only the first result, so the false set later by the Closed handler
        // after the posted Close is ignored. Posting defers Close until after this handler
        // returns.
        vm.Activated += () =>
        {
            tcs.TrySetResult(true);
            Dispatcher.UIThread.Post(window.Close);
        };
        vm.Cancelled += () =>
        {
            tcs.TrySetResult(false);
            Dispatcher.UIThread.Post(window.Close);
        };
        // Covers the window being closed some other way, such as its own close button, which
        // leaves the outcome false.
        window.Closed += (_, _) => tcs.TrySetResult(false);

        await window.ShowDialog(desktop.MainWindow);
        return await tcs.Task;
    }
}

/// <summary>
/// Implementazione Avalonia di <see cref="IOperatorDialogService"/>.
/// Apre <see cref="ResetPinDialogWindow"/> come modale sulla finestra principale
/// e attende l'esito (conferma/annullamento) tramite TaskCompletionSource.
/// </summary>
internal sealed class OperatorDialogService : IOperatorDialogService
{
    private readonly ISender _sender;
    public OperatorDialogService(ISender sender) => _sender = sender;

    /// <summary>
    /// Same modal pattern as operator activation: true only if the view model raises Confirmed;
    /// Cancelled or any other close gives false.
    /// </summary>
    public async Task<bool> ShowResetPinAsync(Guid operatorId, string operatorName, bool isTargetAdmin)
    {
        if (Avalonia.Application.Current?.ApplicationLifetime
                is not IClassicDesktopStyleApplicationLifetime desktop
            || desktop.MainWindow is null)
            return false;

        var vm = new ResetPinDialogViewModel(_sender, operatorId, operatorName, isTargetAdmin);
        var window = new ResetPinDialogWindow { DataContext = vm };
        var tcs = new TaskCompletionSource<bool>();

        vm.Confirmed += () =>
        {
            tcs.TrySetResult(true);
            Dispatcher.UIThread.Post(window.Close);
        };
        vm.Cancelled += () =>
        {
            tcs.TrySetResult(false);
            Dispatcher.UIThread.Post(window.Close);
        };
        window.Closed += (_, _) => tcs.TrySetResult(false);

        await window.ShowDialog(desktop.MainWindow);
        return await tcs.Task;
    }
}

// ── Privacy e-signature — server bridge ──────────────────────────────────────
//
// Il documento PDF viene inviato in base64 nel body JSON; il server restituisce
// una `signerUrl` e l'id della richiesta di firma.

internal sealed class LorrenixServerPrivacySignatureClient : IPrivacySignatureServerClient
{
    private readonly HttpClient _http;

    /// <summary>
    /// Case-insensitive matching tolerates casing differences; the response records also pin their
    /// camelCase names explicitly.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true
    };

    public LorrenixServerPrivacySignatureClient(
        LicenseServerSettings settings, AuthenticatedHttpHandler handler)
    {
        // Because request paths begin with '/', they resolve from the root of the ServerUrl host,
        // and any path segment in ServerUrl is not kept.
        _http = new HttpClient(handler) { BaseAddress = new Uri(settings.ServerUrl) };
    }

    public async Task<(bool Success, string? Message, string? RequestUrl, Guid? RequestId)> InitiateAsync(
        Guid companyId,
        string customerId,
        string customerName,
        string customerEmail,
        string customerPhone,
        byte[]? pdfBytes = null,
        CancellationToken ct = default)
    {
        // PostAsJsonAsync without options uses web defaults, so these names go out camelCase.
        // pdfBase64 is sent as null when no bytes are given; 3 bytes, for example, become 4 base64
        // characters.
        var body = new
        {
            companyId,
            customerId,
            customerName,
            customerEmail,
            customerPhone,
            pdfBase64 = pdfBytes is not null
                ? Convert.ToBase64String(pdfBytes)
                : null
        };

        HttpResponseMessage resp;
        try
        {
            // Every exception from the send, cancellation included, becomes a false result
            // carrying the exception message.
            resp = await _http.PostAsJsonAsync("/api/privacy-signatures", body, ct);
        }
        catch (Exception ex)
        {
            return (false, ex.Message, null, null);
        }

        using (resp)
        {
            // HTTP 402 is checked before the generic failure branch and maps to the fixed code
            // "CREDITS_EXHAUSTED", which callers can match on.
            if (resp.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                return (false, "CREDITS_EXHAUSTED", null, null);

            if (!resp.IsSuccessStatusCode)
            {
                var err = await TryReadErrorAsync(resp);
                // If the server's error body has no readable "error" field, a 500 response, for
                // example, yields "Server error 500".
                return (false, err ?? $"Server error {(int)resp.StatusCode}", null, null);
            }

            // A JSON null body yields the invalid-response message. Malformed JSON throws here,
            // because only the send is inside the try.
            var body2 = await resp.Content.ReadFromJsonAsync<InitiateResponse>(JsonOpts, ct);
            if (body2 is null) return (false, "Risposta server non valida.", null, null);
            return (true, null, body2.SignerUrl, body2.RequestId);
        }
    }

    public async Task<(bool Success, string? Message, PrivacySignatureStatusDto? Dto)> GetStatusAsync(
        Guid requestId,
        CancellationToken ct = default)
    {
        HttpResponseMessage resp;
        try { resp = await _http.GetAsync($"/api/privacy-signatures/{requestId}/status", ct); }
        catch (Exception ex) { return (false, ex.Message, null); }

        using (resp)
        {
            if (!resp.IsSuccessStatusCode)
            {
                var err = await TryReadErrorAsync(resp);
                return (false, err ?? $"Server error {(int)resp.StatusCode}", null);
            }

            var body = await resp.Content.ReadFromJsonAsync<StatusResponse>(JsonOpts, ct);
            if (body is null) return (false, "Risposta server non valida.", null);

            // Copies the private wire record into the application DTO, so the wire shape stays
            // inside this class.
            var dto = new PrivacySignatureStatusDto(
                body.RequestId, body.Status, body.DocumentAvailable,
                body.RequestedAt, body.CompletedAt);
            return (true, null, dto);
        }
    }

    public async Task<(bool Success, string? Message, Stream? Stream)> DownloadDocumentAsync(
        Guid requestId,
        CancellationToken ct = default)
    {
        HttpResponseMessage resp;
        try { resp = await _http.GetAsync($"/api/privacy-signatures/{requestId}/document", ct); }
        catch (Exception ex) { return (false, ex.Message, null); }

        using (resp)
        {
            if (!resp.IsSuccessStatusCode)
            {
                var err = await TryReadErrorAsync(resp);
                return (false, err ?? $"Server error {(int)resp.StatusCode}", null);
            }

            // The body is buffered fully in memory because the response is disposed when the using
            // block ends. The caller owns the returned stream. Its position is reset so reading
            // starts at the first byte.
            var ms = new MemoryStream();
            await resp.Content.CopyToAsync(ms, ct);
            ms.Position = 0;
            return (true, null, ms);
        }
    }

    /// <summary>
    /// Any failure while parsing the error body returns null, so callers fall back to the
    /// status-code text. No cancellation token is passed here.
    /// </summary>
    private static async Task<string?> TryReadErrorAsync(HttpResponseMessage resp)
    {
        try
        {
            var body = await resp.Content.ReadFromJsonAsync<ErrorBody>(JsonOpts);
            return body?.Error;
        }
        catch { return null; }
    }

    /// <summary>
    /// Shape of the successful initiate response; SignerUrl becomes the RequestUrl in the result
    /// tuple.
    /// </summary>
    private sealed record InitiateResponse(
        [property: JsonPropertyName("requestId")] Guid RequestId,
        [property: JsonPropertyName("signerUrl")] string SignerUrl);

    private sealed record StatusResponse(
        [property: JsonPropertyName("requestId")] Guid RequestId,
        [property: JsonPropertyName("status")] string Status,
        [property: JsonPropertyName("documentAvailable")] bool DocumentAvailable,
        [property: JsonPropertyName("requestedAt")] DateTimeOffset RequestedAt,
        [property: JsonPropertyName("completedAt")] DateTimeOffset? CompletedAt);

    /// <summary>
    /// The server's error payload; a missing or null "error" field leaves Error null.
    /// </summary>
    private sealed record ErrorBody([property: JsonPropertyName("error")] string? Error);
}
