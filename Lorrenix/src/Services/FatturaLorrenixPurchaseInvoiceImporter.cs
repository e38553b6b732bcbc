/*
 * Fetches pending purchase invoices from a remote service and turns each into a
 * PurchaseInvoiceDto. FetchPendingAsync loads the company from the repository to obtain its cloud
 * id, which must parse as a Guid and forms the request path. The companyId argument is only passed
 * on to the XML mapping. Transport exceptions, 400 replies with an optional "error" text and other
 * status codes become Failure errors, as in the invoice sender. Each returned item that carries
 * XML is deserialized by IInvoiceXmlService and mapped by
 * FolderPurchaseInvoiceImporter.MapInvoice. An item whose XML fails either step is still returned,
 * with no lines.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Invoice.Xml.Services;

namespace Lorrenix.Services;

/// <summary>
/// Importa fatture passive dal provider <c>FatturaLorrenix</c> via <c>GET /api/invoices/receive/{cloudId}</c>.
/// </summary>
public sealed class FatturaLorrenixPurchaseInvoiceImporter : IPurchaseInvoiceImporter
{
    /// <summary>Chiave stabile del provider server-backed.</summary>
    public const string Key = "FatturaLorrenix";

    private readonly HttpClient _http;
    /// <summary>
    /// Source of the company whose CloudId, not the companyId argument, selects the remote mailbox.
    /// </summary>
    private readonly ICompanyRepository _companyRepository;
    private readonly IInvoiceXmlService _invoiceXmlService;
    private readonly ILogger<FatturaLorrenixPurchaseInvoiceImporter> _logger;

    /// <summary>
    /// Case-insensitive matching lets reply property names in any casing bind to the attributed
    /// properties.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    /// <summary>
    /// A reply without "invoices" keeps the initializer's empty list, so the loop below runs zero
    /// times.
    /// </summary>
    private sealed class ReceiveInvoicesServerResponse
    {
        [JsonPropertyName("invoices")] public List<ReceivedInvoiceItem> Invoices { get; init; } = new();
        [JsonPropertyName("creditsDeducted")] public int CreditsDeducted { get; init; }
        [JsonPropertyName("creditsRemaining")] public int CreditsRemaining { get; init; }
    }

    /// <summary>
    /// ExternalId is used only as the document-number fallback when numeroDocumento is null.
    /// </summary>
    private sealed class ReceivedInvoiceItem
    {
        [JsonPropertyName("externalId")] public long ExternalId { get; init; }
        [JsonPropertyName("numeroDocumento")] public string? NumeroDocumento { get; init; }
        [JsonPropertyName("dataDocumento")] public string? DataDocumento { get; init; }
        [JsonPropertyName("tipoDocumento")] public string? TipoDocumento { get; init; }
        [JsonPropertyName("partitaIva")] public string? PartitaIva { get; init; }
        [JsonPropertyName("xml")] public string? Xml { get; init; }
    }

    public string ImporterKey => Key;

    /// <summary>Crea il provider con dipendenze injected.</summary>
    public FatturaLorrenixPurchaseInvoiceImporter(
        HttpClient http,
        ICompanyRepository companyRepository,
        IInvoiceXmlService invoiceXmlService,
        ILogger<FatturaLorrenixPurchaseInvoiceImporter> logger)
    {
        _http = http;
        _companyRepository = companyRepository;
        _invoiceXmlService = invoiceXmlService;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<ErrorOr<IReadOnlyList<PurchaseInvoiceDto>>> FetchPendingAsync(
        CompanyId companyId,
        CancellationToken cancellationToken = default)
    {
        // GetAsync takes no key, so the repository decides which company is loaded; a repository
        // error is replaced by a generic failure message.
        ErrorOr<Company> companyResult = await _companyRepository.GetAsync(cancellationToken);
        if (companyResult.IsError)
            return Error.Failure("FatturaLorrenix.Company", "Impossibile recuperare i dati azienda.");

        // A null company or a null CloudId reaches TryParse as null and fails, giving the
        // Validation error.
        var cloudId = companyResult.Value?.CloudId;
        if (!Guid.TryParse(cloudId, out var guid))
            return Error.Validation("FatturaLorrenix.CloudId", "L'azienda non è sincronizzata con il server Fattura Lorrenix. Verificare le impostazioni.");

        HttpResponseMessage resp;
        try
        {
            // The Guid is formatted with hyphens, e.g.
            // /api/invoices/receive/0f8fad5b-d9cb-469f-a165-70867728950e.
            resp = await _http.GetAsync($"/api/invoices/receive/{guid}", cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore di rete durante il recupero fatture passive");
            return Error.Failure("FatturaLorrenix.NetworkError", ex.Message);
        }

        if (!resp.IsSuccessStatusCode)
        {
            var body = await resp.Content.ReadAsStringAsync(cancellationToken);
            _logger.LogWarning("Errore recupero fatture passive: HTTP {Status} — {Body}", (int)resp.StatusCode, body);
            if (resp.StatusCode == HttpStatusCode.BadRequest)
            {
                var parsedError = TryExtractError(body);
                return Error.Failure("FatturaLorrenix.ReceiveError", parsedError ?? body);
            }

            return Error.Failure("FatturaLorrenix.ServerError", $"HTTP {(int)resp.StatusCode}");
        }

        var json = await resp.Content.ReadFromJsonAsync<ReceiveInvoicesServerResponse>(Json, cancellationToken);
        // A literal null body counts as success with an empty list, not as an error.
        if (json == null)
            return new List<PurchaseInvoiceDto>();

        _logger.LogInformation(
            "Recuperate {Count} fatture passive via Fattura Lorrenix. Crediti rimasti: {Credits}",
            json.Invoices.Count,
            json.CreditsRemaining);

        var result = new List<PurchaseInvoiceDto>();
        foreach (var item in json.Invoices)
        {
            // Items without XML are dropped, so the returned count can be lower than the count
            // logged above.
            if (string.IsNullOrWhiteSpace(item.Xml))
                continue;

            // Only null falls back, so an empty NumeroDocumento is kept as it is; a null one with
            // ExternalId 42 gives "42".
            var document = item.NumeroDocumento ?? item.ExternalId.ToString();
            var issueDate = TryParseDate(item.DataDocumento);

            // Currency is always EUR; supplier and lines come from the XML by the folder importer's
            // mapping, and an XML that does not map leaves them empty.
            var parsed = _invoiceXmlService.Deserialize(item.Xml);
            // A deserialization failure converts its Errors list into an error state, so both
            // failure kinds are handled by the same IsError checks below.
            var mapped = parsed.IsError ? parsed.Errors : FolderPurchaseInvoiceImporter.MapInvoice(parsed.Value, item.Xml, document, companyId);
            // ReceiptDate is left null, and Supplier is null when mapping failed.
            result.Add(new PurchaseInvoiceDto(
                SupplierDocumentNumber: document,
                IssueDate: issueDate,
                ReceiptDate: null,
                Currency: "EUR",
                XmlContent: item.Xml,
                ImportSource: Key,
                Supplier: mapped.IsError ? null! : mapped.Value.Supplier,
                Lines: mapped.IsError ? Array.Empty<PurchaseInvoiceLineDto>() : mapped.Value.Lines));
        }

        return result;
    }

    /// <summary>
    /// DateOnly.TryParse uses the current culture; blank or unparseable text falls back to today's
    /// local date rather than failing the item.
    /// </summary>
    private static DateOnly TryParseDate(string? s)
    {
        if (string.IsNullOrWhiteSpace(s))
            return DateOnly.FromDateTime(DateTime.Today);

        if (DateOnly.TryParse(s, out var d))
            return d;

        return DateOnly.FromDateTime(DateTime.Today);
    }

    /// <summary>
    /// Same extraction as the invoice sender: the top-level "error" string, or null when the body
    /// is not JSON, has no such property or holds a non-string value.
    /// </summary>
    private static string? TryExtractError(string body)
    {
        try
        {
            var doc = JsonDocument.Parse(body);
            if (doc.RootElement.TryGetProperty("error", out var el))
                return el.GetString();
        }
        catch { /* ignore */ }

        return null;
    }
}
