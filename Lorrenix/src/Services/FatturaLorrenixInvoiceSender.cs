/*
 * Sends an invoice XML to a remote HTTP service and turns the reply into an ErrorOr outcome.
 * SendAsync takes the company id from its argument or, failing that, from the first X-Company-Id
 * default header on the injected HttpClient. It requires that id to parse as a Guid before handing
 * off to SendWithCompanyAsync. That method posts the company id and XML as JSON and maps transport
 * exceptions, non-success status codes and a missing or non-positive server id to Failure errors.
 * Otherwise it builds an InvoiceSendOutcome from the deserialized reply; the request path is
 * relative, so it resolves against the client's base address.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Invoices.Services;

namespace Lorrenix.Services;

/// <summary>
/// Invia fatture elettroniche tramite il servizio Fattura Lorrenix.
/// </summary>
public sealed class FatturaLorrenixInvoiceSender : IInvoiceSender
{
    /// <summary>Chiave usata per identificare questo provider nella fabbrica.</summary>
    public const string Key = "FatturaLorrenix";

    /// <summary>
    /// Besides sending requests, its DefaultRequestHeaders serve as the fallback source of the
    /// company id in SendAsync.
    /// </summary>
    private readonly HttpClient _http;
    private readonly ILogger<FatturaLorrenixInvoiceSender> _logger;

    /// <summary>
    /// Shared by every call: case-insensitive matching tolerates reply property names in any
    /// casing, and null-valued properties are left out of the serialized request body.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>
    /// Shape of a successful reply; an absent externalId stays 0, which SendWithCompanyAsync
    /// rejects as invalid.
    /// </summary>
    private sealed class SendInvoiceServerResponse
    {
        [JsonPropertyName("externalId")] public long ExternalId { get; init; }
        [JsonPropertyName("creditsRemaining")] public int CreditsRemaining { get; init; }
        [JsonPropertyName("sdiIdentificativo")] public string? SdiIdentificativo { get; init; }
        [JsonPropertyName("sdiStato")] public string? SdiStato { get; init; }
        [JsonPropertyName("sdiNomeFile")] public string? SdiNomeFile { get; init; }
        [JsonPropertyName("sdiMessaggio")] public string? SdiMessaggio { get; init; }
        [JsonPropertyName("sdiDataAggiornamento")] public string? SdiDataAggiornamento { get; init; }
        [JsonPropertyName("isTerminal")] public bool IsTerminal { get; init; }
        [JsonPropertyName("signedXml")] public string? SignedXml { get; init; }
    }

    /// <summary>
    /// Same constant that is stamped as SenderKey on every outcome built below.
    /// </summary>
    public string SenderKey => Key;

    /// <summary>Crea il provider con l'<see cref="HttpClient"/> fornito da DI.</summary>
    public FatturaLorrenixInvoiceSender(
        HttpClient http,
        ILogger<FatturaLorrenixInvoiceSender> logger)
    {
        _http = http;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<ErrorOr<InvoiceSendOutcome>> SendAsync(
        string invoiceId,
        string invoiceNumber,
        string xmlContent,
        string? companyCloudId = null,
        CancellationToken cancellationToken = default)
    {
        // Fallback: se il caller non fornisce companyCloudId, tenta di leggerlo dall’header HTTP
        if (string.IsNullOrWhiteSpace(companyCloudId) &&
            _http.DefaultRequestHeaders.TryGetValues("X-Company-Id", out var headerValues))
        {
            // Only the first header value is taken; an empty header yields null here, which then
            // fails the Guid check below.
            companyCloudId = headerValues.FirstOrDefault();
        }

        // Guid.TryParse returns false for null, blank or malformed text, so each of those ends as
        // a Validation error before any request is made.
        if (!Guid.TryParse(companyCloudId, out var parsedCompanyId))
        {
            return Error.Validation(
                "FatturaLorrenix.CompanyId",
                "CompanyId cloud non valido o mancante. Verificare che l'azienda sia sincronizzata con il server.");
        }

        return await SendWithCompanyAsync(invoiceId, invoiceNumber, xmlContent, parsedCompanyId, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<ErrorOr<InvoiceSendOutcome>> SendWithCompanyAsync(
        string invoiceId,
        string invoiceNumber,
        string xmlContent,
        Guid companyId,
        CancellationToken cancellationToken = default)
    {
        // With no naming policy, the anonymous type serializes with its declared names, e.g.
        // {"companyId":"<guid>","xmlContent":"<xml>"}.
        var body = new
        {
            companyId,
            xmlContent,
        };

        HttpResponseMessage resp;
        try
        {
            // Any exception thrown here, including cancellation, is caught below and returned as a
            // NetworkError failure instead of propagating.
            resp = await _http.PostAsJsonAsync("/api/invoices/send", body, Json, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore di rete durante l'invio fattura {InvoiceId}", invoiceId);
            return Error.Failure("FatturaLorrenix.NetworkError", ex.Message);
        }

        if (!resp.IsSuccessStatusCode)
        {
            // The body is read first so the warning log carries the server's text and a 400 reply
            // can be searched for an error message.
            var body2 = await resp.Content.ReadAsStringAsync(cancellationToken);
            _logger.LogWarning(
                "Errore invio fattura {InvoiceId}: HTTP {Status} — {Body}",
                invoiceId, (int)resp.StatusCode, body2);

            // Only a 400 passes server text on to the caller; any other status, e.g. 500, is
            // reduced to "HTTP 500".
            if (resp.StatusCode == HttpStatusCode.BadRequest)
            {
                // A body such as {"error":"X"} yields "X"; when nothing can be extracted, the raw
                // body is used as the message.
                var parsedError = TryExtractError(body2);
                return Error.Failure(
                    "FatturaLorrenix.SendError",
                    parsedError ?? body2);
            }

            return Error.Failure(
                "FatturaLorrenix.ServerError",
                $"HTTP {(int)resp.StatusCode}");
        }

        // Deserialization sits outside the try block, so an exception raised while reading the
        // body reaches the caller instead of becoming an ErrorOr error.
        var json = await resp.Content.ReadFromJsonAsync<SendInvoiceServerResponse>(Json, cancellationToken);

        // Logging runs before the validity check, so every access is null-conditional in case the
        // reply deserialized to null.
        _logger.LogInformation(
            "Fattura {InvoiceId} ({InvoiceNumber}) inviata via Fattura Lorrenix. ID remoto: {RemoteId}. SDI: {SdiId}/{SdiStato}. Crediti rimasti: {Credits}",
            invoiceId, invoiceNumber, json?.ExternalId, json?.SdiIdentificativo, json?.SdiStato,
            json?.CreditsRemaining);

        // Protezione difensiva: se il server restituisce ExternalId=0 (non impostato),
        // l'ID locale verrà salvato come 0 e la prossima sincronizzazione inserirebbe
        // un duplicato. In questo caso segnaliamo un errore esplicito all'utente.
        if (json == null || json.ExternalId <= 0)
        {
            return Error.Failure(
                "FatturaLorrenix.InvalidResponse",
                "Il server ha risposto con un identificativo fattura non valido. Riprovare o contattare l'assistenza.");
        }

        // Utilizza l'ID SDI come identificativo visibile;
        // fallback sull'ID numerico del server se l'SDI non è ancora disponibile.
        var remoteExternalId = !string.IsNullOrWhiteSpace(json.SdiIdentificativo)
            ? json.SdiIdentificativo!
            : json.ExternalId.ToString();

        // ShouldMarkSent is always true on this path; format and destination code are fixed values
        // for every send.
        return new InvoiceSendOutcome(
            ShouldMarkSent: true,
            ProgressiveId: remoteExternalId,
            Format: "FPR12",
            DestinationCode: "0000000",
            SenderKey: Key,
            SdiIdentificativo: json.SdiIdentificativo,
            SdiStato: json.SdiStato,
            SdiFileName: json.SdiNomeFile,
            SdiMessage: json.SdiMessaggio,
            SdiUpdatedAt: json.SdiDataAggiornamento,
            IsTerminal: json.IsTerminal,
            SignedXml: json.SignedXml);
    }

    /// <summary>
    /// Returns the string value of a top-level "error" property. A non-JSON body, a root that is
    /// not an object, a missing property or a non-string value all throw or miss, and each of these
    /// ends in null.
    /// </summary>
    private static string? TryExtractError(string body)
    {
        try
        {
            var doc = JsonDocument.Parse(body);
            if (doc.RootElement.TryGetProperty("error", out var el))
                return el.GetString();
        }
        catch { /* ignora */ }

        return null;
    }
}
