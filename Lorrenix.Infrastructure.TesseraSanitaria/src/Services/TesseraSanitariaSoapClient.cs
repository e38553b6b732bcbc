/*
 * Sends a zipped file to the remote endpoint as a SOAP call carried in an MTOM multipart/related
 * request and turns the reply into a result or an ErrorOr failure. InviaAsync encrypts the PIN,
 * builds the envelope by string concatenation with an xop:Include that points at the attachment,
 * and packs the envelope and the zip into two MIME parts. It then posts the request, with Basic
 * credentials only when a username is set. One generated content id must appear both in the
 * envelope href and in the attachment's Content-ID, so both builders receive the same value.
 * Failures are returned rather than thrown for a non-success status, unparsable XML, a SOAP fault,
 * or a missing return node.
 */
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Xml;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Infrastructure.TesseraSanitaria.Crypto;

namespace Lorrenix.Infrastructure.TesseraSanitaria.Services;

/// <summary>
/// Client SOAP/MTOM per <c>inviaFileMtom</c> del Sistema TS.
/// Costruisce e parsifica XML "a mano", senza codegen WCF.
/// </summary>
internal sealed class TesseraSanitariaSoapClient
{
    private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
    private const string StsNs = "http://ejb.invioTelematicoSS730p.sanita.finanze.it/";
    private const string XopNs = "http://www.w3.org/2004/08/xop/include";

    private readonly HttpClient _http;
    private readonly SanitelCifraturaService _cifratura;
    private readonly ILogger<TesseraSanitariaSoapClient> _logger;

    public TesseraSanitariaSoapClient(
        HttpClient http,
        SanitelCifraturaService cifratura,
        ILogger<TesseraSanitariaSoapClient> logger)
    {
        _http = http;
        _cifratura = cifratura;
        _logger = logger;
    }

    public async Task<ErrorOr<InvioSpeseSanitarieResult>> InviaAsync(
        string nomeFile,
        byte[] zipBytes,
        TesseraSanitariaSettingsDto settings,
        CancellationToken cancellationToken)
    {
        string endpoint = TesseraSanitariaEndpoints.InvioAsincrono(settings.IsTest);
        // The Guid "N" format gives 32 hex digits without hyphens; the same id goes into the href
        // as "cid:..." and into the zip part's header in angle brackets, and the receiver can
        // resolve the attachment only if the two match.
        string contentId = $"documento-{Guid.NewGuid():N}@sts";
        string boundary = $"MIMEBoundary_{Guid.NewGuid():N}";
        // Only the encrypted PIN is placed in the envelope; the plain value never reaches the
        // request body.
        string pincodeCifrato = _cifratura.Cifra(settings.PinCode);
        string soapEnvelope = BuildSoapEnvelope(nomeFile, pincodeCifrato, contentId, settings);
        byte[] soapBytes = Encoding.UTF8.GetBytes(soapEnvelope);

        using MultipartContent multipart = BuildMtomMultipart(boundary, contentId, soapBytes, zipBytes);
        using HttpRequestMessage request = new(HttpMethod.Post, endpoint) { Content = multipart };

        ApplyBasicAuth(request, settings);

        _logger.LogDebug(
            "STS invio asincrono → {Endpoint}, file: {NomeFile}",
            endpoint,
            nomeFile);

        using HttpResponseMessage response = await _http.SendAsync(request, cancellationToken);

        // The body is read before the status check so that it can be logged on failure and parsed
        // on success.
        string body = await response.Content.ReadAsStringAsync(cancellationToken);

        // A SOAP fault that arrives with a non-success status is reported here as a generic HTTP
        // error, so ParseRicevuta's fault branch only sees faults sent with a success status.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning(
                "STS HTTP {Status}: {Body}",
                (int)response.StatusCode,
                body);

            return Error.Failure(
                "TesseraSanitaria.HttpError",
                $"Il STS ha risposto con HTTP {(int)response.StatusCode}.");
        }

        return ParseRicevuta(body);
    }

    private static void ApplyBasicAuth(HttpRequestMessage request, TesseraSanitariaSettingsDto settings)
    {
        if (string.IsNullOrWhiteSpace(settings.Username))
        {
            return;
        }

        // The credentials are joined as "user:password" and then Base64-encoded; for example, "ab"
        // and "cd" give "ab:cd", which becomes "YWI6Y2Q=". Encoding.ASCII replaces any non-ASCII
        // character with '?'.
        byte[] credentialsBytes = Encoding.ASCII.GetBytes(settings.Username + ":" + settings.Password);
        request.Headers.Authorization = new AuthenticationHeaderValue(
            "Basic",
            Convert.ToBase64String(credentialsBytes));
    }

    private static string BuildSoapEnvelope(
        string nomeFile,
        string pincodeCifrato,
        string contentId,
        TesseraSanitariaSettingsDto settings)
    {
        StringBuilder sb = new();
        sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        sb.Append(
            $"<soapenv:Envelope xmlns:soapenv=\"{SoapNs}\" xmlns:tns=\"{StsNs}\">");
        sb.Append("<soapenv:Header/>");
        sb.Append("<soapenv:Body>");
        sb.Append("<tns:inviaFileMtom>");
        // These children carry no prefix and the envelope declares no default namespace, so they
        // are in no namespace; only inviaFileMtom is qualified with tns.
        sb.Append($"<nomeFileAllegato>{Esc(nomeFile)}</nomeFileAllegato>");
        sb.Append($"<pincodeInvianteCifrato>{Esc(pincodeCifrato)}</pincodeInvianteCifrato>");

        // The optional element is written only when the setting has a non-blank value.
        if (!string.IsNullOrWhiteSpace(settings.OpzionaleEntratel))
            sb.Append($"<opzionale1>{Esc(settings.OpzionaleEntratel)}</opzionale1>");

        sb.Append("<documento>");
        // Instead of inline content, the document element points to the second MIME part through
        // its content id.
        sb.Append($"<xop:Include xmlns:xop=\"{XopNs}\" href=\"cid:{contentId}\"/>");
        sb.Append("</documento>");
        sb.Append("</tns:inviaFileMtom>");
        sb.Append("</soapenv:Body>");
        sb.Append("</soapenv:Envelope>");
        return sb.ToString();
    }

    private static MultipartContent BuildMtomMultipart(
        string boundary,
        string contentId,
        byte[] soapBytes,
        byte[] zipBytes)
    {
        // The whole Content-Type is replaced so that it carries the type, start and start-info
        // parameters; start must equal the Content-ID of the envelope part, because it tells the
        // receiver which part is the root.
        MultipartContent multipart = new("related", boundary)
        {
            Headers =
            {
                ContentType = MediaTypeHeaderValue.Parse(
                    $"multipart/related; type=\"application/xop+xml\"; " +
                    $"boundary=\"{boundary}\"; " +
                    $"start=\"<rootpart@sts>\"; " +
                    $"start-info=\"text/xml\""),
            },
        };

        // This is the root part, holding the SOAP envelope as application/xop+xml.
        ByteArrayContent part1 = new(soapBytes);
        part1.Headers.ContentType = MediaTypeHeaderValue.Parse(
            "application/xop+xml; charset=UTF-8; type=\"text/xml\"");
        part1.Headers.Add("Content-Transfer-Encoding", "8bit");
        part1.Headers.Add("Content-ID", "<rootpart@sts>");
        multipart.Add(part1);

        // The zip travels as raw binary in this second part and is referenced from the envelope by
        // its Content-ID.
        ByteArrayContent part2 = new(zipBytes);
        part2.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        part2.Headers.Add("Content-Transfer-Encoding", "binary");
        part2.Headers.Add("Content-ID", "<" + contentId + ">");
        multipart.Add(part2);

        return multipart;
    }

    private static ErrorOr<InvioSpeseSanitarieResult> ParseRicevuta(string responseBody)
    {
        XmlDocument document = new();
        try
        {
            document.LoadXml(responseBody);
        }
        catch (XmlException ex)
        {
            return Error.Failure(
                "TesseraSanitaria.XmlParse",
                "Impossibile parsificare la risposta SOAP: " + ex.Message);
        }

        XmlNamespaceManager ns = new(document.NameTable);
        ns.AddNamespace("soap", SoapNs);
        ns.AddNamespace("tns", StsNs);

        // The union finds faultcode either unprefixed anywhere in the document or as a child of
        // soap:Fault; in a SOAP 1.1 fault, faultcode itself is unqualified.
        XmlNode? faultcode = document.SelectSingleNode("//faultcode | //soap:Fault/faultcode", ns);
        if (faultcode is not null)
        {
            string code = faultcode.InnerText;
            string message = document.SelectSingleNode("//faultstring | //soap:Fault/faultstring", ns)?.InnerText ?? string.Empty;
            return Error.Failure(
                "TesseraSanitaria.SoapFault",
                $"SOAP fault [{code}]: {message}");
        }

        // The return element is accepted either in no namespace or in the service namespace.
        XmlNode? returnNode = document.SelectSingleNode("//return | //tns:return", ns);
        if (returnNode is null)
        {
            return Error.Failure(
                "TesseraSanitaria.XmlParse",
                "Il nodo <return> è assente nella risposta SOAP.");
        }

        // Each child is looked up by its unqualified name under the return node; a missing child
        // yields an empty string, and a missing size yields "0".
        string codiceEsito = returnNode.SelectSingleNode("codiceEsito")?.InnerText ?? string.Empty;
        string dataAccoglienza = returnNode.SelectSingleNode("dataAccoglienza")?.InnerText ?? string.Empty;
        string descrizioneEsito = returnNode.SelectSingleNode("descrizioneEsito")?.InnerText ?? string.Empty;
        string dimensioneRaw = returnNode.SelectSingleNode("dimensioneFileAllegato")?.InnerText ?? "0";
        string protocollo = returnNode.SelectSingleNode("protocollo")?.InnerText ?? string.Empty;
        string? idErrore = returnNode.SelectSingleNode("idErrore")?.InnerText;

        // When parsing fails, the size is 0 and the failure is not reported; for example, "1024"
        // gives 1024 and "abc" gives 0.
        _ = long.TryParse(
            dimensioneRaw,
            System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture,
            out long dimensioneFileAllegato);

        return new InvioSpeseSanitarieResult(
            protocollo,
            dataAccoglienza,
            codiceEsito,
            descrizioneEsito,
            dimensioneFileAllegato)
        {
            IdErrore = string.IsNullOrWhiteSpace(idErrore) ? null : idErrore,
        };
    }

    /// <summary>
    /// Replaces the characters &lt;, &gt;, &amp;, " and ' with XML entities; for example, "a&amp;b"
    /// becomes "a&amp;amp;b".
    /// </summary>
    private static string Esc(string value) => SecurityElement.Escape(value) ?? value;
}
