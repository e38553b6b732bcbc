// Stands in for the Sistema Tessera Sanitaria SOAP services (invioSS730p[Test].sanita.finanze.it):
// inviaFileMtom (MTOM upload of the ZIP holding the precompilata XML; answers with a protocollo it
// assigns), EsitoInvii and DettaglioErrori for the protocols it holds. HTTP Basic credentials are
// required; protocols belong to the user that sent them. Prefix /sts.
using System.Globalization;
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace Lorrenix.Stubs.Servers;

/// <summary>
/// Protocols are kept in memory only, and each upload is judged at once, so EsitoInvii and
/// DettaglioErrori already give the final outcome; the real service processes a file after
/// accepting it and can report it as still being worked on. Any non-empty Basic user and password
/// pass, while the real service checks them.
/// </summary>
internal static class TesseraSanitaria
{
    private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly object Gate = new();
    private static readonly Dictionary<string, Submission> Protocols = [];
    private static long _counter;

    private sealed record Submission(string User, string Protocollo, DateTime Received, int NInviati, List<string> Errors);

    public static void MapTesseraSanitaria(this WebApplication app)
    {
        var g = app.MapGroup("/sts");
        g.AddEndpointFilter(async (ctx, next) =>
        {
            if (Shared.Basic(ctx.HttpContext.Request) is { } cred)
            {
                ctx.HttpContext.Items["user"] = cred.User;
                return await next(ctx);
            }
            ctx.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"STS\"";
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        });

        g.MapPost("/InvioTelematicoSS730pMtomWeb/InvioTelematicoSS730pMtomPort", (Delegate)InviaFileMtom);
        g.MapPost("/EsitoStatoInviiWEB/EsitoInvioDatiSpesa730Service", (Delegate)EsitoInvii);
        g.MapPost("/EsitoStatoInviiWEB/DettaglioErrori730Service", (Delegate)DettaglioErrori);
    }

    private static async Task<IResult> InviaFileMtom(HttpContext ctx)
    {
        // Parts of the multipart/related request, keyed by Content-ID without angle brackets.
        var parts = new List<(string? Id, byte[] Body)>();
        try
        {
            var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(ctx.Request.ContentType).Boundary).Value;
            var reader = new MultipartReader(boundary!, ctx.Request.Body);
            while (await reader.ReadNextSectionAsync() is { } section)
            {
                using var ms = new MemoryStream();
                await section.Body.CopyToAsync(ms);
                var id = section.Headers?.TryGetValue("Content-ID", out var v) == true ? v.ToString().Trim('<', '>', ' ') : null;
                parts.Add((id, ms.ToArray()));
            }
        }
        catch (Exception ex) when (ex is FormatException or InvalidDataException or IOException or ArgumentException)
        {
            return Fault("soap:Client", "Richiesta MTOM non valida: " + ex.Message);
        }
        if (parts.Count == 0) return Fault("soap:Client", "Richiesta MTOM vuota.");

        XDocument envelope;
        var root = parts.Find(p => p.Id == "rootpart@sts").Body ?? parts[0].Body;
        try { envelope = XDocument.Parse(Encoding.UTF8.GetString(root)); }
        catch (Exception ex) { return Fault("soap:Client", "Busta SOAP non valida: " + ex.Message); }

        var call = envelope.Find("inviaFileMtom");
        var nomeFile = call?.Text("nomeFileAllegato");
        // The encrypted PIN is only checked for presence and is never decrypted or compared,
        // unlike the real service, which rejects a wrong PIN.
        var pin = call?.Text("pincodeInvianteCifrato");
        var href = call?.Find("documento", "Include")?.Attribute("href")?.Value;
        if (call is null || string.IsNullOrEmpty(nomeFile) || string.IsNullOrEmpty(pin) || href is null || !href.StartsWith("cid:"))
            return Fault("soap:Client", "inviaFileMtom incompleto: nomeFileAllegato, pincodeInvianteCifrato e documento sono obbligatori.");
        var cid = Uri.UnescapeDataString(href[4..]);
        if (parts.FirstOrDefault(p => p.Id == cid).Body is not { } zip)
            return Fault("soap:Client", $"Allegato {cid} non presente.");

        if (Precompilata(zip) is not { } doc)
            return Ricevuta(ctx, "002", "Il file allegato non è uno ZIP contenente il file XML precompilata.", zip.Length, null, "2");

        // Each documentoSpesa is checked for the fields the service needs; a failing one is counted
        // as an error and listed in the DettaglioErrori CSV.
        var documents = doc.Root!.Elements().Where(e => e.Name.LocalName == "documentoSpesa").ToList();
        // Only these three checks run, and each document gets at most one error; the real service
        // also validates the file against its schema and many more fields, and it can report
        // warnings, which here are always zero.
        var errors = new List<string>();
        for (var i = 0; i < documents.Count; i++)
        {
            var d = documents[i];
            var pIva = d.Text("idSpesa", "pIva");
            var numero = d.Text("idSpesa", "numDocumentoFiscale", "numDocumento");
            if (pIva is null || pIva.Length != 11 || !pIva.All(char.IsAsciiDigit))
                errors.Add($"{i + 1};{numero};E01;Partita IVA non valida");
            else if (string.IsNullOrEmpty(d.Text("dataPagamento")) || string.IsNullOrEmpty(d.Text("flagOperazione")))
                errors.Add($"{i + 1};{numero};E02;dataPagamento o flagOperazione mancante");
            else if (!d.Elements().Any(v => v.Name.LocalName == "voceSpesa"
                                            && decimal.TryParse(v.Text("importo"), NumberStyles.Number, CultureInfo.InvariantCulture, out var imp) && imp > 0
                                            && !string.IsNullOrEmpty(v.Text("tipoSpesa"))))
                errors.Add($"{i + 1};{numero};E03;voceSpesa senza tipoSpesa o importo");
        }

        Submission sub;
        lock (Gate)
        {
            var protocollo = $"{DateTime.Now:yyMMddHHmmss}{++_counter:D5}";
            sub = new Submission((string)ctx.Items["user"]!, protocollo, DateTime.Now, documents.Count, errors);
            Protocols[protocollo] = sub;
        }
        return Ricevuta(ctx, "000", "Trasmissione accolta", zip.Length, sub.Protocollo, null);
    }

    /// <summary>The precompilata document inside the ZIP, or null when the ZIP or its XML is not one.</summary>
    private static XDocument? Precompilata(byte[] zip)
    {
        try
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            var entry = archive.Entries.SingleOrDefault(e => e.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            if (entry is null) return null;
            using var s = entry.Open();
            var doc = XDocument.Load(s);
            return doc.Root?.Name.LocalName == "precompilata"
                   && doc.Root.Elements().Any(e => e.Name.LocalName == "proprietario")
                   && doc.Root.Elements().Any(e => e.Name.LocalName == "documentoSpesa")
                ? doc
                : null;
        }
        catch (Exception ex) when (ex is InvalidDataException or System.Xml.XmlException or InvalidOperationException)
        {
            return null;
        }
    }

    private static IResult Ricevuta(HttpContext ctx, string codice, string descrizione, long size, string? protocollo, string? idErrore) =>
        Soap(
            $"<ns2:inviaFileMtomResponse xmlns:ns2=\"http://ejb.invioTelematicoSS730p.sanita.finanze.it/\"><return>" +
            $"<codiceEsito>{codice}</codiceEsito>" +
            $"<dataAccoglienza>{DateTime.Now:dd-MM-yyyy HH:mm:ss}</dataAccoglienza>" +
            $"<descrizioneEsito>{Esc(descrizione)}</descrizioneEsito>" +
            $"<dimensioneFileAllegato>{size}</dimensioneFileAllegato>" +
            $"<protocollo>{protocollo}</protocollo>" +
            (idErrore is null ? "" : $"<idErrore>{idErrore}</idErrore>") +
            "</return></ns2:inviaFileMtomResponse>");

    private static async Task<IResult> EsitoInvii(HttpContext ctx)
    {
        if (await Lookup(ctx, "EsitoInvii") is not { } found) return Fault("soap:Client", "Richiesta EsitoInvii non valida.");
        const string open = "<ns2:EsitoInviiResponse xmlns:ns2=\"http://esitoinvio.p730.sanita.sogei.it/\"><DatiOutputRichiesta>";
        const string close = "</DatiOutputRichiesta></ns2:EsitoInviiResponse>";
        if (found.Sub is not { } s)
            return Soap(open + $"<esitoChiamata>1</esitoChiamata><descrizioneEsito>{Esc(found.Error!)}</descrizioneEsito>" + close);
        var accolti = s.NInviati - s.Errors.Count;
        return Soap(open +
            "<esitoChiamata>000</esitoChiamata><descrizioneEsito>Operazione eseguita</descrizioneEsito>" +
            "<esitiPositivi><dettagliEsito>" +
            $"<protocollo>{s.Protocollo}</protocollo><dataInvio>{s.Received:dd-MM-yyyy HH:mm:ss}</dataInvio>" +
            $"<stato>{(s.Errors.Count == 0 ? 1 : 2)}</stato>" +
            $"<descrizione>{(s.Errors.Count == 0 ? "Elaborazione completata" : "Elaborazione completata con errori")}</descrizione>" +
            $"<nInviati>{s.NInviati}</nInviati><nAccolti>{accolti}</nAccolti><nWarnings>0</nWarnings><nErrori>{s.Errors.Count}</nErrori>" +
            "</dettagliEsito></esitiPositivi>" + close);
    }

    private static async Task<IResult> DettaglioErrori(HttpContext ctx)
    {
        if (await Lookup(ctx, "DettaglioErrori") is not { } found) return Fault("soap:Client", "Richiesta DettaglioErrori non valida.");
        const string open = "<ns2:DettaglioErroriResponse xmlns:ns2=\"http://dettaglioerrori.p730.sanita.sogei.it/\"><DatiOutputRichiesta>";
        const string close = "</DatiOutputRichiesta></ns2:DettaglioErroriResponse>";
        if (found.Sub is not { } s)
            return Soap(open + "<esitoChiamata>1</esitoChiamata>" +
                        $"<dettaglioEsitoNegativo><descrizione>{Esc(found.Error!)}</descrizione></dettaglioEsitoNegativo>" + close);
        var csv = "progressivo;numDocumento;codiceErrore;descrizione\n" + string.Concat(s.Errors.Select(e => e + "\n"));
        return Soap(open + "<esitoChiamata>000</esitoChiamata>" +
                    $"<dettagliEsito><protocollo>{s.Protocollo}</protocollo><csv>{Convert.ToBase64String(Encoding.UTF8.GetBytes(csv))}</csv></dettagliEsito>" + close);
    }

    /// <summary>Reads pinCode and protocollo of the named operation; null when the envelope is not one.</summary>
    private static async Task<(Submission? Sub, string? Error)?> Lookup(HttpContext ctx, string operation)
    {
        XDocument doc;
        try { doc = await XDocument.LoadAsync(ctx.Request.Body, LoadOptions.None, ctx.RequestAborted); }
        catch (System.Xml.XmlException) { return null; }
        var input = doc.Find(operation, "DatiInputRichiesta");
        if (input is null) return null;
        if (string.IsNullOrEmpty(input.Text("pinCode"))) return (null, "PIN code mancante.");
        lock (Gate)
            return Protocols.TryGetValue(input.Text("protocollo") ?? "", out var s) && s.User == (string)ctx.Items["user"]!
                ? (s, null)
                : (null, "Protocollo non trovato.");
    }

    private static IResult Soap(string body) => Results.Text(
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"{SoapNs}\"><soap:Body>{body}</soap:Body></soap:Envelope>",
        "text/xml; charset=utf-8");

    private static IResult Fault(string code, string message) => Results.Text(
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap:Envelope xmlns:soap=\"{SoapNs}\"><soap:Body><soap:Fault>" +
        $"<faultcode>{code}</faultcode><faultstring>{Esc(message)}</faultstring></soap:Fault></soap:Body></soap:Envelope>",
        "text/xml; charset=utf-8", statusCode: StatusCodes.Status500InternalServerError);

    private static string Esc(string s) => SecurityElement.Escape(s) ?? s;
}
