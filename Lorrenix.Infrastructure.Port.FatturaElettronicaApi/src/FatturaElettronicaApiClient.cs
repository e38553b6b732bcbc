/*
 * Wraps the provider's REST API for invoices (fatture) and companies (aziende) behind ErrorOr
 * results, so callers get errors instead of exceptions for HTTP, JSON and timeout problems. Every
 * public method builds a relative path and optional content and goes through SendAsync, which
 * sends the request, maps non-2xx codes to typed errors and deserializes the body. The PDF,
 * attachment and delete methods then reshape that result, and Query turns the invoice list filters
 * into a query string. AuthenticateAsync replaces the default Authorization header on the injected
 * HttpClient, so it changes every later call made through that instance.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

using ErrorOr;

using Microsoft.Extensions.Logging;

using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Aziende;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

/// <summary>
/// REST client for FES. The HttpClient comes configured from FatturaElettronicaApiOptions (base
/// address with a trailing slash, Basic credentials), so every path here is relative to it.
/// </summary>
public sealed class FatturaElettronicaApiClient : IFatturaElettronicaApiClient
{
    /// <summary>
    /// Paths are built without a leading slash so they resolve under the base address; a leading
    /// slash would replace any path part of the base.
    /// </summary>
    private const string Versione = "v1";
    private const string Fatture = $"api/{Versione}/fatture";
    private const string Aziende = $"api/{Versione}/aziende";

    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reads; null properties are left out
    /// of request bodies.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private readonly HttpClient _http;
    private readonly ILogger<FatturaElettronicaApiClient> _logger;

    public FatturaElettronicaApiClient(HttpClient http, ILogger<FatturaElettronicaApiClient> logger)
    {
        _http = http;
        _logger = logger;
    }

    public async Task<ErrorOr<Success>> AuthenticateAsync(CancellationToken cancellationToken = default)
    {
        // POST to "auth" with no body; a 2xx answer must be JSON carrying a "token" string.
        ErrorOr<AuthResponse> auth = await SendAsync<AuthResponse>(HttpMethod.Post, "auth", null, cancellationToken);
        if (auth.IsError) return auth.Errors;
        // A successful answer with a missing or blank token is still treated as a failure.
        if (string.IsNullOrWhiteSpace(auth.Value.Token))
            return Error.Failure("FatturaElettronicaApi.Auth", "Il provider non ha restituito un token.");

        // Later calls of this client carry the new token instead of the Basic credentials.
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", auth.Value.Token);
        return Result.Success;
    }

    /// <summary>
    /// The XML is sent as raw UTF-8 text with content type application/xml, while CreaFatturaAsync
    /// sends the same endpoint a JSON body.
    /// </summary>
    public Task<ErrorOr<FatturaDto>> CreaFatturaXmlAsync(string xml, CancellationToken cancellationToken = default) =>
        SendAsync<FatturaDto>(HttpMethod.Post, Fatture,
            new StringContent(xml, Encoding.UTF8, "application/xml"), cancellationToken);

    public Task<ErrorOr<FatturaDto>> CreaFatturaAsync(
        CreaFatturaRequest request,
        CancellationToken cancellationToken = default) =>
        SendAsync<FatturaDto>(HttpMethod.Post, Fatture, JsonContent.Create(request, options: JsonOptions), cancellationToken);

    /// <summary>
    /// With a null filter, or a filter whose values are all null or empty, the path is just
    /// ".../lista" with no "?".
    /// </summary>
    public Task<ErrorOr<ListaFattureDto>> ListaFattureAsync(
        ListaFattureRequest? filtri = null,
        CancellationToken cancellationToken = default) =>
        SendAsync<ListaFattureDto>(HttpMethod.Get, $"{Fatture}/lista{Query(filtri)}", null, cancellationToken);

    public Task<ErrorOr<FatturaDto>> EstraiFatturaAsync(
        long idFattura,
        CancellationToken cancellationToken = default) =>
        SendAsync<FatturaDto>(HttpMethod.Get, $"{Fatture}/{idFattura}", null, cancellationToken);

    public async Task<ErrorOr<byte[]>> EstraiFatturaPdfAsync(
        long idFattura,
        CancellationToken cancellationToken = default)
    {
        // The PDF arrives as a JSON attachment, and its FileBase64 holds the bytes.
        ErrorOr<AllegatoDto> pdf = await SendAsync<AllegatoDto>(HttpMethod.Get, $"{Fatture}/{idFattura}/pdf", null, cancellationToken);
        if (pdf.IsError) return pdf.Errors;
        try
        {
            // A null FileBase64 decodes as an empty string, giving an empty byte array rather than
            // an error.
            return Convert.FromBase64String(pdf.Value.FileBase64 ?? string.Empty);
        }
        catch (FormatException)
        {
            // Bad base64 is returned as an InvalidResponse failure instead of letting the
            // FormatException escape.
            return Error.Failure("FatturaElettronicaApi.InvalidResponse", "Il PDF restituito non è in base64 valido.");
        }
    }

    public async Task<ErrorOr<IReadOnlyList<AllegatoDto>>> EstraiAllegatiAsync(
        long idFattura,
        CancellationToken cancellationToken = default)
    {
        // An empty JSON array gives an empty list, while a JSON null body already fails inside
        // SendAsync.
        ErrorOr<List<AllegatoDto>> allegati = await SendAsync<List<AllegatoDto>>(
            HttpMethod.Get, $"{Fatture}/{idFattura}/allegati", null, cancellationToken);
        if (allegati.IsError) return allegati.Errors;
        return allegati.Value;
    }

    public Task<ErrorOr<AziendaDto>> CreaAziendaAsync(
        CreaAziendaRequest request,
        CancellationToken cancellationToken = default) =>
        SendAsync<AziendaDto>(HttpMethod.Post, Aziende, JsonContent.Create(request, options: JsonOptions), cancellationToken);

    /// <summary>
    /// The update is a POST to the same company path that EstraiAziendaAsync reads with GET.
    /// </summary>
    public Task<ErrorOr<AziendaDto>> AggiornaAziendaAsync(
        long idAzienda,
        AggiornaAziendaRequest request,
        CancellationToken cancellationToken = default) =>
        SendAsync<AziendaDto>(HttpMethod.Post, $"{Aziende}/{idAzienda}", JsonContent.Create(request, options: JsonOptions), cancellationToken);

    /// <summary>
    /// Defaults to page 1 with 10 items per page, and both numbers are formatted invariantly.
    /// </summary>
    public Task<ErrorOr<ListaAziendeDto>> ListaAziendeAsync(
        int page = 1,
        int perPage = 10,
        CancellationToken cancellationToken = default) =>
        SendAsync<ListaAziendeDto>(HttpMethod.Get,
            $"{Aziende}/lista?page={page.ToString(CultureInfo.InvariantCulture)}&per_page={perPage.ToString(CultureInfo.InvariantCulture)}",
            null, cancellationToken);

    public Task<ErrorOr<AziendaDto>> EstraiAziendaAsync(
        long idAzienda,
        CancellationToken cancellationToken = default) =>
        SendAsync<AziendaDto>(HttpMethod.Get, $"{Aziende}/{idAzienda}", null, cancellationToken);

    public async Task<ErrorOr<Deleted>> CancellaAziendaAsync(
        long idAzienda,
        CancellationToken cancellationToken = default)
    {
        // JsonElement is a struct, so an empty 204 body, read as JSON null, gives a Null-kind
        // element that is not null; the null check in SendAsync passes and Deleted is returned.
        ErrorOr<JsonElement> result = await SendAsync<JsonElement>(HttpMethod.Delete, $"{Aziende}/{idAzienda}", null, cancellationToken);
        if (result.IsError) return result.Errors;
        return Result.Deleted;
    }

    /// <summary>
    /// Query string of the list filters; a null filter is left out. Flags go as true/false, dates as
    /// yyyy-MM-dd, the origin as its one-letter code.
    /// </summary>
    private static string Query(ListaFattureRequest? f)
    {
        // A null filter gives an empty string, so the caller's path gets no "?".
        if (f is null) return string.Empty;
        var parts = new List<string>();
        void Add(string name, object? value)
        {
            // Case order matters: bool and DateOnly are matched before IFormattable, which
            // DateOnly also implements, so dates keep yyyy-MM-dd. FatturaOrigine is serialized as
            // a JSON string and its quotes are trimmed off.
            string? text = value switch
            {
                null => null,
                bool b => b ? "true" : "false",
                DateOnly d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                FatturaOrigine o => JsonSerializer.Serialize(o).Trim('"'),
                IFormattable n => n.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
            // Empty text is skipped as well as null, and every value is URL-escaped, so a space
            // becomes %20.
            if (!string.IsNullOrEmpty(text))
                parts.Add($"{name}={Uri.EscapeDataString(text)}");
        }

        // The order of these calls fixes the order in the query; for example, PerPage 50 and
        // Unread true with the rest null give "?per_page=50&unread=true".
        Add("per_page", f.PerPage);
        Add("page", f.Page);
        Add("id_from", f.IdFrom);
        Add("id_to", f.IdTo);
        Add("sdi_id_from", f.SdiIdFrom);
        Add("sdi_id_to", f.SdiIdTo);
        Add("sdi_id", f.SdiId);
        Add("date_from", f.DateFrom);
        Add("date_to", f.DateTo);
        Add("unread", f.Unread);
        Add("solo_ricezioni", f.SoloRicezioni);
        Add("solo_trasmissioni", f.SoloTrasmissioni);
        Add("origine", f.Origine);
        Add("partita_iva", f.PartitaIva);
        Add("partita_iva_controparte", f.PartitaIvaControparte);
        Add("numero_documento", f.NumeroDocumento);
        Add("anno_documento", f.AnnoDocumento);
        Add("tipo_documento", f.TipoDocumento);
        return parts.Count == 0 ? string.Empty : "?" + string.Join("&", parts);
    }

    /// <summary>
    /// One call; a non-2xx answer becomes an error carrying the provider's "error" text when it
    /// sends one (401 Unauthorized, 404 NotFound, anything else Failure).
    /// </summary>
    private async Task<ErrorOr<T>> SendAsync<T>(
        HttpMethod method,
        string path,
        HttpContent? content,
        CancellationToken cancellationToken)
    {
        try
        {
            // Disposing the request also disposes the content passed in, so a content object
            // serves a single call.
            using var request = new HttpRequestMessage(method, path) { Content = content };
            using HttpResponseMessage response = await _http.SendAsync(request, cancellationToken);
            // The body is read for failures too, so it can be logged and searched for an "error"
            // text.
            string body = await response.Content.ReadAsStringAsync(cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                // When the body has no "error" string, the message falls back to the numeric
                // status, for example "Il provider ha risposto 500.".
                string description = ErrorText(body) ?? $"Il provider ha risposto {(int)response.StatusCode}.";
                _logger.LogWarning("FatturaElettronicaApi {Method} {Path}: {Status} {Body}", method, path, response.StatusCode, body);
                // Only 401 and 404 get their own error types; any other code, such as 500 or 422,
                // becomes a Failure with code FatturaElettronicaApi.Http.
                return response.StatusCode switch
                {
                    HttpStatusCode.Unauthorized => Error.Unauthorized("FatturaElettronicaApi.Unauthorized", description),
                    HttpStatusCode.NotFound => Error.NotFound("FatturaElettronicaApi.NotFound", description),
                    _ => Error.Failure("FatturaElettronicaApi.Http", description),
                };
            }

            // An empty answer (204 on delete) reads as JSON null.
            T? value = JsonSerializer.Deserialize<T>(string.IsNullOrWhiteSpace(body) ? "null" : body, JsonOptions);
            // For a reference type T, JSON null, including the empty-body case, becomes an
            // InvalidResponse failure; a value type such as JsonElement passes the check.
            return value is null
                ? Error.Failure("FatturaElettronicaApi.InvalidResponse", "Risposta vuota dal provider.")
                : value;
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException or NotSupportedException
                                       or TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            // The filter reads as "one of the four types and not cancelled by the caller". The
            // caller's own cancellation therefore propagates as an exception, while an HttpClient
            // timeout, which throws TaskCanceledException with the caller's token untouched,
            // becomes a failure.
            _logger.LogError(ex, "Errore chiamata FatturaElettronicaApi {Method} {Path}.", method, path);
            // The exception message becomes the description, under the same code used for non-2xx
            // failures.
            return Error.Failure("FatturaElettronicaApi.Http", ex.Message);
        }
    }

    private static string? ErrorText(string body)
    {
        try
        {
            // Parse throws JsonException on an empty or non-JSON body such as an HTML error page;
            // it is caught below and yields null.
            using var doc = JsonDocument.Parse(body);
            // Only a top-level object with a string "error" property counts; an object or number
            // under "error" yields null.
            return doc.RootElement.ValueKind == JsonValueKind.Object
                   && doc.RootElement.TryGetProperty("error", out JsonElement e)
                   && e.ValueKind == JsonValueKind.String
                ? e.GetString()
                : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private sealed class AuthResponse
    {
        /// <summary>
        /// The name is set explicitly; the Web defaults would also match "token" case-insensitively
        /// on reads.
        /// </summary>
        [JsonPropertyName("token")]
        public string? Token { get; init; }
    }
}
