/*
 * Queries the STS EsitoInvio SOAP operation for the processing outcome of a submission identified
 * by its protocollo. GetEsitoAsync posts an envelope with pinCode and protocollo and optional
 * Basic auth, then passes the body to ParseEsito. ParseEsito maps a call-level failure, a missing
 * block or malformed XML to ErrorOr failures. Otherwise it reads the counters and state into an
 * EsitoElaborazioneResult. Exceptions from the HTTP call itself propagate.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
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
/// Operazione EsitoInvio di comunicazioneDatiSpesa730p
/// endpoint: /EsitoStatoInviiWEB/EsitoInvioDatiSpesa730Service
/// </summary>
internal sealed class EsitoInvioClient(
    HttpClient http,
    ILogger<EsitoInvioClient> logger)
{
    const string SoapNs  = "http://schemas.xmlsoap.org/soap/envelope/";
    const string EsitoNs = "http://esitoinvio.p730.sanita.sogei.it/";

    public async Task<ErrorOr<EsitoElaborazioneResult>> GetEsitoAsync(
        string protocollo,
        TesseraSanitariaSettingsDto settings,
        CancellationToken cancellationToken)
    {
        // The IsTest flag selects between the test and production hosts.
        var endpoint = TesseraSanitariaEndpoints.EsitoInvio(settings.IsTest);

        using var content = new StringContent(
            BuildEnvelope(settings.PinCode, protocollo),
            Encoding.UTF8,
            "text/xml");
        content.Headers.Add("SOAPAction", "\"\"");

        using var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
        {
            Content = content
        };
        ApplyBasicAuth(request, settings);

        logger.LogDebug(
            "STS EsitoInvio → {Endpoint}, protocollo: {Protocollo}",
            endpoint, protocollo);

        using var response = await http.SendAsync(request, cancellationToken);
        // The body is read regardless of status, yet ignored when the status is not a success.
        var body = await response.Content.ReadAsStringAsync(cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            return Error.Failure(
                "TesseraSanitaria.EsitoHttp",
                $"HTTP {(int)response.StatusCode} da EsitoInvio.");
        }

        return ParseEsito(body, protocollo);
    }

    // ── helpers ─────────────────────────────────────────────────────────────

    static void ApplyBasicAuth(HttpRequestMessage request, TesseraSanitariaSettingsDto settings)
    {
        // Without a username no Authorization header is set.
        if (string.IsNullOrWhiteSpace(settings.Username)) return;
        var raw = Encoding.ASCII.GetBytes($"{settings.Username}:{settings.Password}");
        request.Headers.Authorization =
            new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(raw));
    }

    /// <summary>
    /// Busta SOAP per EsitoInvio: contiene <c>DatiInputRichiesta</c> con pinCode e protocollo.
    /// </summary>
    static string BuildEnvelope(string pinCode, string protocollo)
    {
        var sb = new StringBuilder();
        sb.Append($"<soapenv:Envelope xmlns:soapenv=\"{SoapNs}\" xmlns:tns=\"{EsitoNs}\">");
        sb.Append("<soapenv:Header/><soapenv:Body>");
        sb.Append("<tns:EsitoInvii>");
        sb.Append("<DatiInputRichiesta>");
        sb.Append($"<pinCode>{Esc(pinCode)}</pinCode>");
        sb.Append($"<protocollo>{Esc(protocollo)}</protocollo>");
        sb.Append("</DatiInputRichiesta>");
        sb.Append("</tns:EsitoInvii>");
        sb.Append("</soapenv:Body></soapenv:Envelope>");
        return sb.ToString();
    }

    // ── SOAP response parsing ────────────────────────────────────────────────

    static ErrorOr<EsitoElaborazioneResult> ParseEsito(string body, string protocollo)
    {
        var doc = new XmlDocument();
        try { doc.LoadXml(body); } catch (XmlException ex) { return Error.Failure("TesseraSanitaria.EsitoXml", ex.Message); }

        // NOTE: inner child elements of DatiOutputRichiesta are NOT namespace-qualified.
        var resp = doc.SelectSingleNode("//DatiOutputRichiesta");
        if (resp is null)
            return Error.Failure("TesseraSanitaria.EsitoXml", "DatiOutputRichiesta assente.");

        // A missing esitoChiamata yields an empty string, which fails the check below.
        var esitoChiamata = resp.SelectSingleNode("esitoChiamata")?.InnerText ?? string.Empty;
        // Both "000" and "00" count as success; any other code such as "001" returns EsitoNegativo
        // with descrizioneEsito, or the bare code when that element is absent.
        if (esitoChiamata != "000" && esitoChiamata != "00")
            return Error.Failure("TesseraSanitaria.EsitoNegativo", resp.SelectSingleNode("descrizioneEsito")?.InnerText ?? esitoChiamata);

        // Counters are read only from the esitiPositivi/dettagliEsito branch, so a successful call
        // without it is still a failure.
        var esiti = resp.SelectSingleNode("esitiPositivi/dettagliEsito");
        if (esiti is null)
            return Error.Failure("TesseraSanitaria.EsitoXml", "dettagliEsito assente.");

        // The TryParse results are ignored: a missing or non-numeric counter, or one with
        // separators such as "1,000", leaves the value at 0.
        long.TryParse(esiti.SelectSingleNode("nInviati")?.InnerText,  NumberStyles.Integer, CultureInfo.InvariantCulture, out var nInviati);
        long.TryParse(esiti.SelectSingleNode("nAccolti")?.InnerText,  NumberStyles.Integer, CultureInfo.InvariantCulture, out var nAccolti);
        long.TryParse(esiti.SelectSingleNode("nWarnings")?.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var nWarnings);
        long.TryParse(esiti.SelectSingleNode("nErrori")?.InnerText,   NumberStyles.Integer, CultureInfo.InvariantCulture, out var nErrori);
        // Unlike the counters, stato is parsed with the current culture and default style; a
        // missing or invalid value also gives 0, indistinguishable from a real stato 0.
        int.TryParse(esiti.SelectSingleNode("stato")?.InnerText, out var stato);

        // The protocollo falls back to the one requested when the response omits it, and dataInvio
        // is kept as raw text without date parsing.
        return new EsitoElaborazioneResult(
            Protocollo:   esiti.SelectSingleNode("protocollo")?.InnerText ?? protocollo,
            DataInvio:    esiti.SelectSingleNode("dataInvio")?.InnerText  ?? string.Empty,
            Stato:        stato,
            Descrizione:  esiti.SelectSingleNode("descrizione")?.InnerText ?? string.Empty,
            NInviati:     nInviati,
            NAccolti:     nAccolti,
            NWarnings:    nWarnings,
            NErrori:      nErrori);
    }

    static string Esc(string v) => System.Security.SecurityElement.Escape(v) ?? v;
}
