// Stands in for the FatturaElettronicaApi service (FES) behind IFatturaElettronicaApiClient: auth,
// invoice creation from FatturaPA XML or from the JSON structure (each gets an SDI id assigned
// here), invoice list / detail / PDF / attachments, received invoices, and companies (aziende).
// Every call needs HTTP Basic credentials (the first use of a user name registers its password)
// or the bearer token from /auth; data belongs to that user. {versione} is any path segment.
// Prefix /fes (the client's BaseUrl).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace Lorrenix.Stubs.Servers;

internal static class FatturaElettronicaApi
{
    private static readonly JsonSerializerOptions AsWritten = new(JsonSerializerDefaults.General);
    private static readonly object Gate = new();
    private static readonly Dictionary<string, string> Passwords = [];
    private static readonly Dictionary<string, (string User, DateTimeOffset Expires)> Tokens = [];
    private static readonly List<Fattura> Fatture = [];
    private static readonly List<Azienda> Aziende = [];
    private static long _nextId = 5000, _nextSdiId = 700000000, _nextAziendaId = 100;

    private sealed class Fattura
    {
        public long Id;
        public string User = "", Xml = "", Origine = "A", Ricezione = "0", Data = Shared.Now();
        public string? SdiId, SdiStato, NomeFile, Messaggio, DataAgg;
        public bool Read, StateSetByHand;
    }

    private sealed class Azienda
    {
        public long Id;
        public string User = "", RagioneSociale = "", Piva = "", Cfis = "", Iban = "";
    }

    public static void MapFatturaElettronicaApi(this WebApplication app)
    {
        var g = app.MapGroup("/fes");
        g.AddEndpointFilter(async (ctx, next) =>
        {
            if (Authenticate(ctx.HttpContext.Request) is not { } user)
                return Json(new { error = "Credenziali non valide." }, 401);
            ctx.HttpContext.Items["user"] = user;
            return await next(ctx);
        });

        g.MapPost("/auth", (HttpContext ctx) =>
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            var expires = DateTimeOffset.UtcNow.AddHours(24);
            lock (Gate) Tokens[token] = (User(ctx), expires);
            return Json(new { token, scadenza = expires.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) });
        });

        var api = g.MapGroup("/api/{versione}");

        api.MapPost("/fatture", async (HttpContext ctx) =>
        {
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            string xml;
            if (ctx.Request.ContentType?.Contains("json", StringComparison.OrdinalIgnoreCase) == true)
            {
                JsonElement request;
                try { request = JsonDocument.Parse(body).RootElement; }
                catch (JsonException) { return Json(new { error = "JSON non valido." }, 400); }
                if (XmlFromRequest(request, User(ctx), out var error) is not { } built) return Json(new { error }, 400);
                xml = built;
            }
            else xml = body;

            var doc = Shared.TryParseXml(xml);
            if (doc?.Root?.Name.LocalName != "FatturaElettronica")
                return Json(new { error = "XML FatturaPA non valido." }, 400);
            if (string.IsNullOrEmpty(doc.Text("DatiGeneraliDocumento", "Numero")) || string.IsNullOrEmpty(doc.Text("DatiGeneraliDocumento", "Data")))
                return Json(new { error = "Numero o data del documento mancanti." }, 400);
            lock (Gate)
            {
                var f = new Fattura { Id = ++_nextId, User = User(ctx), Xml = xml, SdiId = (++_nextSdiId).ToString(), SdiStato = "INVI", Messaggio = "Inviata a SDI", DataAgg = Shared.Now() };
                f.NomeFile = $"{doc.Text("CedentePrestatore", "IdPaese") ?? "IT"}{doc.Text("CedentePrestatore", "IdCodice")}_{doc.Text("ProgressivoInvio") ?? f.Id.ToString("X5")}.xml";
                Fatture.Add(f);
                return Json(FatturaJson(f, advance: false));
            }
        });

        api.MapGet("/fatture/lista", (HttpContext ctx) => Lista(ctx));

        api.MapGet("/fatture/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (Gate)
            {
                if (Own(ctx, id) is not { } f) return Json(new { error = "Fattura non trovata." }, 404);
                f.Read = true;
                return Json(FatturaJson(f, advance: true));
            }
        });

        api.MapGet("/fatture/{id:long}/pdf", (HttpContext ctx, long id) =>
        {
            lock (Gate)
            {
                if (Own(ctx, id) is not { } f) return Json(new { error = "Fattura non trovata." }, 404);
                f.Read = true;
                var doc = XDocument.Parse(f.Xml);
                var pdf = Shared.OnePagePdf(
                    $"Fattura {doc.Text("DatiGeneraliDocumento", "Numero")} del {doc.Text("DatiGeneraliDocumento", "Data")}",
                    $"Cedente: {doc.Text("CedentePrestatore", "Denominazione")}",
                    $"Cessionario: {doc.Text("CessionarioCommittente", "Denominazione")}",
                    $"Totale: {doc.Text("ImportoTotaleDocumento")}");
                return Json(new { nome_file = $"fattura_{f.Id}.pdf", file_base64 = Convert.ToBase64String(pdf) });
            }
        });

        api.MapGet("/fatture/{id:long}/allegati", (HttpContext ctx, long id) =>
        {
            lock (Gate)
            {
                if (Own(ctx, id) is not { } f) return Json(new { error = "Fattura non trovata." }, 404);
                return Json(XDocument.Parse(f.Xml).Descendants().Where(e => e.Name.LocalName == "Allegati")
                    .Select(a => new { nome_file = a.Text("NomeAttachment"), descrizione = a.Text("DescrizioneAttachment"), file_base64 = a.Text("Attachment") })
                    .ToList());
            }
        });

        // Stand-in control: an invoice received from SDI for this user (raw FatturaPA XML body).
        api.MapPost("/fatture/ricevute", async (HttpContext ctx) =>
        {
            var xml = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            if (Shared.TryParseXml(xml)?.Root?.Name.LocalName != "FatturaElettronica")
                return Json(new { error = "XML FatturaPA non valido." }, 400);
            lock (Gate)
            {
                var f = new Fattura
                {
                    Id = ++_nextId, User = User(ctx), Xml = xml, Origine = "S", Ricezione = "1", SdiId = (++_nextSdiId).ToString(),
                    SdiStato = "CONS", Messaggio = "Fattura ricevuta", DataAgg = Shared.Now(), NomeFile = $"IT{_nextSdiId}_R.xml"
                };
                Fatture.Add(f);
                return Json(FatturaJson(f, advance: false), 201);
            }
        });

        // Stand-in control: sets the SDI state of an invoice (body {"sdi_stato":"RIFI","sdi_messaggio":"..."}).
        api.MapPost("/fatture/{id:long}/stato", (HttpContext ctx, long id, JsonElement body) =>
        {
            lock (Gate)
            {
                if (Own(ctx, id) is not { } f) return Json(new { error = "Fattura non trovata." }, 404);
                if (body.Str("sdi_stato")?.ToUpperInvariant() is not ("INVI" or "PREN" or "ERRO" or "CONS" or "NONC" or "ACCE" or "RIFI" or "DECO") )
                    return Json(new { error = "sdi_stato non valido." }, 400);
                f.SdiStato = body.Str("sdi_stato")!.ToUpperInvariant();
                f.Messaggio = body.Str("sdi_messaggio") ?? $"Stato {f.SdiStato}";
                f.DataAgg = Shared.Now();
                f.StateSetByHand = true;
                return Json(FatturaJson(f, advance: false));
            }
        });

        api.MapPost("/aziende", (HttpContext ctx, JsonElement body) =>
        {
            string? rs = body.Str("ragione_sociale"), piva = body.Str("piva"), cfis = body.Str("cfis"), iban = body.Str("iban");
            if (string.IsNullOrWhiteSpace(rs) || string.IsNullOrWhiteSpace(cfis) || string.IsNullOrWhiteSpace(iban)
                || piva is null || piva.Length != 11 || !piva.All(char.IsAsciiDigit))
                return Json(new { error = "ragione_sociale, piva (11 cifre), cfis e iban sono obbligatori." }, 400);
            lock (Gate)
            {
                if (Aziende.Any(a => a.User == User(ctx) && a.Piva == piva))
                    return Json(new { error = "Azienda già presente per questa partita IVA." }, 400);
                var a = new Azienda { Id = ++_nextAziendaId, User = User(ctx), RagioneSociale = rs, Piva = piva, Cfis = cfis, Iban = iban };
                Aziende.Add(a);
                return Json(AziendaJson(a), 201);
            }
        });
        api.MapPost("/aziende/{id:long}", (HttpContext ctx, long id, JsonElement body) =>
        {
            lock (Gate)
            {
                if (OwnAzienda(ctx, id) is not { } a) return Json(new { error = "Azienda non trovata." }, 404);
                if (body.Str("ragione_sociale") is { Length: > 0 } rs) a.RagioneSociale = rs;
                if (body.Str("iban") is { Length: > 0 } iban) a.Iban = iban;
                return Json(AziendaJson(a));
            }
        });
        api.MapGet("/aziende/lista", (HttpContext ctx, int? page, int? per_page) =>
        {
            int p = Math.Max(1, page ?? 1), size = Math.Clamp(per_page ?? 10, 1, 100);
            lock (Gate)
                return Json(new Dictionary<string, object>
                {
                    ["Aziende"] = Aziende.Where(a => a.User == User(ctx)).OrderBy(a => a.Id).Skip((p - 1) * size).Take(size).Select(AziendaJson).ToList()
                });
        });
        api.MapGet("/aziende/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (Gate)
                return OwnAzienda(ctx, id) is { } a ? Json(AziendaJson(a)) : Json(new { error = "Azienda non trovata." }, 404);
        });
        api.MapDelete("/aziende/{id:long}", (HttpContext ctx, long id) =>
        {
            lock (Gate)
                return OwnAzienda(ctx, id) is { } a && Aziende.Remove(a) ? Results.NoContent() : Json(new { error = "Azienda non trovata." }, 404);
        });
    }

    private static string? Authenticate(HttpRequest req)
    {
        lock (Gate)
        {
            if (Shared.Bearer(req) is { } token)
                return Tokens.TryGetValue(token, out var t) && t.Expires > DateTimeOffset.UtcNow ? t.User : null;
            if (Shared.Basic(req) is not { } cred) return null;
            // The first use of a user name registers its password; later calls must match it.
            if (Passwords.TryGetValue(cred.User, out var known) && known != cred.Password) return null;
            Passwords[cred.User] = cred.Password;
            return cred.User;
        }
    }

    private static string User(HttpContext ctx) => (string)ctx.Items["user"]!;

    private static Fattura? Own(HttpContext ctx, long id) => Fatture.FirstOrDefault(f => f.Id == id && f.User == User(ctx));
    private static Azienda? OwnAzienda(HttpContext ctx, long id) => Aziende.FirstOrDefault(a => a.Id == id && a.User == User(ctx));

    private static IResult Json(object value, int status = 200) => Results.Json(value, AsWritten, statusCode: status);

    private static IResult Lista(HttpContext ctx)
    {
        var q = ctx.Request.Query;
        string? S(string k) => string.IsNullOrEmpty(q[k]) ? null : q[k].ToString();
        long? L(string k) => long.TryParse(S(k), out var v) ? v : null;
        bool B(string k) => S(k) is "true" or "1" or "True";
        int page = Math.Max(1, (int)(L("page") ?? 1)), perPage = (int)Math.Clamp(L("per_page") ?? 50, 1, 500);

        lock (Gate)
        {
            var list = new List<Fattura>();
            foreach (var f in Fatture.Where(f => f.User == User(ctx)).OrderBy(f => f.Id))
            {
                var doc = XDocument.Parse(f.Xml);
                var (own, other) = f.Ricezione == "1" ? ("CessionarioCommittente", "CedentePrestatore") : ("CedentePrestatore", "CessionarioCommittente");
                var dataDoc = doc.Text("DatiGeneraliDocumento", "Data") ?? "";
                long.TryParse(f.SdiId, out var sdi);
                if ((L("id_from") is { } a && f.Id < a) || (L("id_to") is { } b && f.Id > b)
                    || (L("sdi_id") is { } c && sdi != c) || (L("sdi_id_from") is { } d && sdi < d) || (L("sdi_id_to") is { } e && sdi > e)
                    || (S("date_from") is { } df && string.CompareOrdinal(dataDoc, df) < 0) || (S("date_to") is { } dt && string.CompareOrdinal(dataDoc, dt) > 0)
                    || (B("unread") && f.Read) || (B("solo_ricezioni") && f.Ricezione != "1") || (B("solo_trasmissioni") && f.Ricezione != "0")
                    || (S("origine") is { } o && o != f.Origine)
                    || (S("partita_iva") is { } pi && pi != doc.Text(own, "IdFiscaleIVA", "IdCodice"))
                    || (S("partita_iva_controparte") is { } pc && pc != doc.Text(other, "IdFiscaleIVA", "IdCodice"))
                    || (S("numero_documento") is { } nd && nd != doc.Text("DatiGeneraliDocumento", "Numero"))
                    || (S("anno_documento") is { } ad && !dataDoc.StartsWith(ad))
                    || (S("tipo_documento") is { } td && td != doc.Text("DatiGeneraliDocumento", "TipoDocumento")))
                    continue;
                list.Add(f);
            }
            return Json(new Dictionary<string, object>
            {
                ["Fatture"] = list.Skip((page - 1) * perPage).Take(perPage).Select(f => FatturaJson(f, advance: true)).ToList()
            });
        }
    }

    private static Dictionary<string, object?> FatturaJson(Fattura f, bool advance)
    {
        // SDI delivers a sent invoice before it is next read, unless a state was set by hand.
        if (advance && f.SdiStato == "INVI" && !f.StateSetByHand)
        {
            f.SdiStato = "CONS";
            f.Messaggio = "Consegnata al destinatario";
            f.DataAgg = Shared.Now();
        }
        var doc = XDocument.Parse(f.Xml);
        var own = f.Ricezione == "1" ? "CessionarioCommittente" : "CedentePrestatore";
        return new()
        {
            ["id"] = f.Id,
            ["partita_iva"] = doc.Text(own, "IdFiscaleIVA", "IdCodice"),
            ["data"] = f.Data,
            ["data_documento"] = doc.Text("DatiGeneraliDocumento", "Data"),
            ["tipo_documento"] = doc.Text("DatiGeneraliDocumento", "TipoDocumento"),
            ["numero_documento"] = doc.Text("DatiGeneraliDocumento", "Numero"),
            ["ricezione"] = f.Ricezione,
            ["sdi_identificativo"] = f.SdiId,
            ["sdi_stato"] = f.SdiStato,
            ["sdi_nome_file"] = f.NomeFile,
            ["sdi_fattura"] = f.Xml,
            ["sdi_fattura_xml"] = f.Xml,
            ["sdi_data_aggiornamento"] = f.DataAgg,
            ["sdi_messaggio"] = f.Messaggio,
            ["sdi_file_notifica"] = null,
            ["origine"] = f.Origine,
            ["test"] = "0",
            ["sdi_fattura_base64"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(f.Xml)),
            ["dati_documento"] = new Dictionary<string, object?>
            {
                ["mittente"] = Party(doc.Find("CedentePrestatore")),
                ["destinatario"] = Party(doc.Find("CessionarioCommittente")),
                ["documento"] = new Dictionary<string, object?>
                {
                    ["Tipo"] = doc.Text("DatiGeneraliDocumento", "TipoDocumento"),
                    ["Data"] = doc.Text("DatiGeneraliDocumento", "Data"),
                    ["Numero"] = doc.Text("DatiGeneraliDocumento", "Numero"),
                    ["Causale"] = doc.Text("DatiGeneraliDocumento", "Causale"),
                    ["Totale"] = doc.Text("DatiGeneraliDocumento", "ImportoTotaleDocumento")
                },
                ["righe"] = doc.Descendants().Where(e => e.Name.LocalName == "DettaglioLinee").Select(l => new Dictionary<string, object?>
                {
                    ["Descrizione"] = l.Text("Descrizione"), ["PrezzoUnitario"] = l.Text("PrezzoUnitario"),
                    ["Quantita"] = l.Text("Quantita"), ["AliquotaIVA"] = l.Text("AliquotaIVA"), ["PrezzoTotale"] = l.Text("PrezzoTotale")
                }).ToList(),
                ["num_allegati"] = doc.Descendants().Count(e => e.Name.LocalName == "Allegati"),
                ["num_corpi"] = doc.Descendants().Count(e => e.Name.LocalName == "FatturaElettronicaBody")
            }
        };
    }

    private static Dictionary<string, object?>? Party(XElement? p) => p is null ? null : new()
    {
        ["PartitaIVA"] = p.Text("IdFiscaleIVA", "IdCodice"), ["CodiceFiscale"] = p.Text("CodiceFiscale"),
        ["Denominazione"] = p.Text("Denominazione") ?? $"{p.Text("Nome")} {p.Text("Cognome")}".Trim(),
        ["Indirizzo"] = p.Text("Sede", "Indirizzo"), ["CAP"] = p.Text("Sede", "CAP"), ["Comune"] = p.Text("Sede", "Comune"),
        ["Provincia"] = p.Text("Sede", "Provincia"), ["Nazione"] = p.Text("Sede", "Nazione")
    };

    private static Dictionary<string, object?> AziendaJson(Azienda a) => new()
    {
        ["id"] = a.Id, ["ragione_sociale"] = a.RagioneSociale, ["piva"] = a.Piva, ["cfis"] = a.Cfis, ["iban"] = a.Iban
    };

    /// <summary>
    /// FatturaPA XML for the JSON structure {destinatario, documento, righe, piva_mittente}; the
    /// sender is the user's azienda with piva_mittente (or the first one). Null with an error when
    /// a field is missing.
    /// </summary>
    private static string? XmlFromRequest(JsonElement r, string user, out string? error)
    {
        error = null;
        var dest = r.Prop("destinatario");
        var docu = r.Prop("documento");
        var righe = r.Prop("righe");
        string[] destFields = ["CodiceSDI", "PartitaIVA", "Denominazione", "Indirizzo", "CAP", "Comune", "Provincia"];
        if (dest is not { } d || destFields.Any(k => string.IsNullOrWhiteSpace(d.Str(k))))
            error = "destinatario incompleto: " + string.Join(", ", destFields) + " sono obbligatori.";
        else if (docu is not { } doc || string.IsNullOrWhiteSpace(doc.Str("Numero"))
                 || !DateOnly.TryParseExact(doc.Str("Data"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            error = "documento: Numero e Data (yyyy-MM-dd) sono obbligatori.";
        else if (righe is not { ValueKind: JsonValueKind.Array } rows || rows.GetArrayLength() == 0)
            error = "righe: almeno una riga è obbligatoria.";
        if (error is not null) return null;

        var lines = new List<(string Descr, decimal Price, decimal Rate)>();
        foreach (var row in righe!.Value.EnumerateArray())
        {
            if (string.IsNullOrWhiteSpace(row.Str("Descrizione"))
                || !decimal.TryParse(row.Str("PrezzoUnitario"), NumberStyles.Number, CultureInfo.InvariantCulture, out var price)
                || !decimal.TryParse(row.Str("AliquotaIVA"), NumberStyles.Number, CultureInfo.InvariantCulture, out var rate) || rate < 0)
            {
                error = "riga non valida: Descrizione, PrezzoUnitario e AliquotaIVA sono obbligatori.";
                return null;
            }
            lines.Add((row.Str("Descrizione")!, price, rate));
        }

        Azienda? mittente;
        lock (Gate)
        {
            var piva = r.Str("piva_mittente");
            mittente = Aziende.FirstOrDefault(a => a.User == user && (piva is null || a.Piva == piva));
        }
        if (mittente is null)
        {
            error = "Azienda mittente non registrata.";
            return null;
        }

        static string F(decimal v) => v.ToString("0.00", CultureInfo.InvariantCulture);
        XNamespace p = "http://ivaservizi.agenziaentrate.gov.it/docs/xsd/fatture/v1.2";
        var de = dest!.Value;
        var riepilogo = lines.GroupBy(l => l.Rate).Select(gr =>
        {
            var imponibile = gr.Sum(l => l.Price);
            return new XElement("DatiRiepilogo", new XElement("AliquotaIVA", F(gr.Key)), new XElement("ImponibileImporto", F(imponibile)),
                new XElement("Imposta", F(Math.Round(imponibile * gr.Key / 100m, 2))));
        }).ToList();
        var totale = lines.Sum(l => l.Price + Math.Round(l.Price * l.Rate / 100m, 2));
        var xml = new XElement(p + "FatturaElettronica", new XAttribute("versione", "FPR12"), new XAttribute(XNamespace.Xmlns + "p", p),
            new XElement("FatturaElettronicaHeader",
                new XElement("DatiTrasmissione",
                    new XElement("IdTrasmittente", new XElement("IdPaese", "IT"), new XElement("IdCodice", mittente.Piva)),
                    new XElement("ProgressivoInvio", (_nextId + 1).ToString("X5")), new XElement("FormatoTrasmissione", "FPR12"),
                    new XElement("CodiceDestinatario", de.Str("CodiceSDI"))),
                new XElement("CedentePrestatore",
                    new XElement("DatiAnagrafici",
                        new XElement("IdFiscaleIVA", new XElement("IdPaese", "IT"), new XElement("IdCodice", mittente.Piva)),
                        new XElement("CodiceFiscale", mittente.Cfis),
                        new XElement("Anagrafica", new XElement("Denominazione", mittente.RagioneSociale)),
                        new XElement("RegimeFiscale", "RF01"))),
                new XElement("CessionarioCommittente",
                    new XElement("DatiAnagrafici",
                        new XElement("IdFiscaleIVA", new XElement("IdPaese", "IT"), new XElement("IdCodice", de.Str("PartitaIVA"))),
                        new XElement("Anagrafica", new XElement("Denominazione", de.Str("Denominazione")))),
                    new XElement("Sede", new XElement("Indirizzo", de.Str("Indirizzo")), new XElement("CAP", de.Str("CAP")),
                        new XElement("Comune", de.Str("Comune")), new XElement("Provincia", de.Str("Provincia")), new XElement("Nazione", "IT")))),
            new XElement("FatturaElettronicaBody",
                new XElement("DatiGenerali",
                    new XElement("DatiGeneraliDocumento", new XElement("TipoDocumento", "TD01"), new XElement("Divisa", "EUR"),
                        new XElement("Data", docu!.Value.Str("Data")), new XElement("Numero", docu.Value.Str("Numero")),
                        new XElement("ImportoTotaleDocumento", F(totale)))),
                new XElement("DatiBeniServizi",
                    lines.Select((l, i) => new XElement("DettaglioLinee", new XElement("NumeroLinea", i + 1), new XElement("Descrizione", l.Descr),
                        new XElement("PrezzoUnitario", F(l.Price)), new XElement("PrezzoTotale", F(l.Price)), new XElement("AliquotaIVA", F(l.Rate)))),
                    riepilogo)));
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + xml;
    }
}
