/*
 * Queries the STS DettaglioErrori SOAP operation for the error detail of a previous submission
 * identified by its protocollo. GetDettaglioAsync builds the envelope, adds optional Basic auth
 * from the settings, posts it and hands the body to ParseDettaglio, which returns the decoded CSV
 * bytes or a Failure. A non-success HTTP status or malformed XML becomes an ErrorOr failure, while
 * exceptions thrown by the HTTP call itself reach the caller.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.TesseraSanitaria.DTOs;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Services;

/// <summary>
/// Operazione DettaglioErrori di comunicazioneDatiSpesa730p
/// endpoint: /EsitoStatoInviiWEB/DettaglioErrori730Service
/// </summary>
internal sealed class DettaglioErroriClient(
    HttpClient http,
    ILogger<DettaglioErroriClient> logger)
{
    const string SoapNs   = "http://schemas.xmlsoap.org/soap/envelope/";
    const string DettaglioNs = "http://dettaglioerrori.p730.sanita.sogei.it/";

    public async Task<ErrorOr<DettaglioErroriResult>> GetDettaglioAsync(
        string protocollo,
        TesseraSanitariaSettingsDto settings,
        CancellationToken cancellationToken)
    {
        var endpoint = TesseraSanitariaEndpoints.DettaglioErrori(settings.IsTest);

        using var content = new StringContent(
            BuildEnvelope(settings.PinCode, protocollo),
            Encoding.UTF8,
            "text/xml");
        // The SOAP 1.1 SOAPAction header is sent with an empty quoted value, i.e. the two
        // characters "".
        content.Headers.Add("SOAPAction", "\"\"");

        using var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
        {
            Content = content
        };
        ApplyBasicAuth(request, settings);

        logger.LogDebug(
            "STS DettaglioErrori → {Endpoint}, protocollo: {Protocollo}",
            endpoint, protocollo);

        using var response = await http.SendAsync(request, cancellationToken);
        // The body is read before the status check, but on failure only the numeric status code
        // goes into the error and the body is discarded.
        var body = await response.Content.ReadAsStringAsync(cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            return Error.Failure(
                "TesseraSanitaria.DettaglioHttp",
                $"HTTP {(int)response.StatusCode} da DettaglioErrori.");
        }

        return ParseDettaglio(body);
    }

    // ── helpers ─────────────────────────────────────────────────────────────

    static void ApplyBasicAuth(HttpRequestMessage request, TesseraSanitariaSettingsDto settings)
    {
        // A blank username means no Authorization header at all; the password is not checked on
        // its own.
        if (string.IsNullOrWhiteSpace(settings.Username)) return;
        // Encoding.ASCII turns non-ASCII characters into '?'; for example "user:pw" becomes the
        // header value "Basic dXNlcjpwdw==".
        var raw = Encoding.ASCII.GetBytes($"{settings.Username}:{settings.Password}");
        request.Headers.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(raw));
    }

    /// <summary>
    /// Busta SOAP per DettaglioErrori.
    /// Parametri come child element di DatiInputRichiesta (pinCode, protocollo).
    /// </summary>
    static string BuildEnvelope(string pinCode, string protocollo)
    {
        var sb = new StringBuilder();
        sb.Append($"<soapenv:Envelope xmlns:soapenv=\"{SoapNs}\" xmlns:tns=\"{DettaglioNs}\">" );
        sb.Append("<soapenv:Header/><soapenv:Body>");
        sb.Append("<tns:DettaglioErrori>");
        sb.Append("<DatiInputRichiesta>");
        sb.Append($"<pinCode>{Esc(pinCode)}</pinCode>");
        sb.Append($"<protocollo>{Esc(protocollo)}</protocollo>");
        sb.Append("</DatiInputRichiesta>");
        sb.Append("</tns:DettaglioErrori>");
        sb.Append("</soapenv:Body></soapenv:Envelope>");
        return sb.ToString();
    }

    // ── SOAP response parsing ────────────────────────────────────────────────

    static ErrorOr<DettaglioErroriResult> ParseDettaglio(string body)
    {
        var doc = new XmlDocument();
        // Only XmlException is converted into a failure.
        try { doc.LoadXml(body); } catch (XmlException ex) { return Error.Failure("TesseraSanitaria.DettaglioXml", ex.Message); }

        // NOTE: inner child elements of DatiOutputRichiesta are NOT namespace-qualified.
        var csvNode = doc.SelectSingleNode("//dettagliEsito/csv");
        // No csv element means a negative outcome; the descrizione under dettaglioEsitoNegativo is
        // used when present, otherwise a fixed message.
        if (csvNode is null)
        {
            var descrizioneNode = doc.SelectSingleNode("//dettaglioEsitoNegativo")?.SelectSingleNode("descrizione");
            return Error.Failure(
                "TesseraSanitaria.DettaglioNoCsv",
                descrizioneNode?.InnerText ?? "CSV non disponibile nella risposta.");
        }

        // The CSV arrives base64-encoded; surrounding whitespace is trimmed and the raw bytes are
        // returned undecoded as text, while invalid base64 throws FormatException.
        return new DettaglioErroriResult(Convert.FromBase64String(csvNode.InnerText.Trim()));
    }

    /// <summary>
    /// Escape replaces &amp; &lt; &gt; " ' with entities, so "a&amp;b" becomes "a&amp;amp;b"; a
    /// null input stays null and renders as an empty element.
    /// </summary>
    static string Esc(string v) => System.Security.SecurityElement.Escape(v) ?? v;
}
