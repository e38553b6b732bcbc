/*
 * Reads invoice XML files from a folder the user picked earlier and turns each one into a purchase
 * invoice record. FetchPendingAsync gets the folder's bookmark from the bookmark store and opens
 * it through the storage provider. It reads every .xml file as text and sends it through
 * MapXmlAsync, which deserializes it with the XML service. MapInvoice then builds the record,
 * using MapSupplier for the supplier. A file that fails to map is logged and skipped, but an
 * exception while reading the folder fails the whole fetch.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Platform.Storage;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Invoice.Xml.Services;

namespace Lorrenix.Infrastructure.Invoice.Folder;

internal sealed class FolderPurchaseInvoiceImporter : IPurchaseInvoiceImporter
{
    /// <summary>
    /// This is returned as ImporterKey and written into every record as its source importer.
    /// </summary>
    public const string Key = "Folder";

    private readonly IFolderBookmarkStore _bookmarkStore;
    private readonly IStorageProviderAccessor _storageAccessor;
    private readonly IInvoiceXmlService _invoiceXmlService;
    private readonly ILogger<FolderPurchaseInvoiceImporter> _logger;

    public FolderPurchaseInvoiceImporter(
        IFolderBookmarkStore bookmarkStore,
        IStorageProviderAccessor storageAccessor,
        IInvoiceXmlService invoiceXmlService,
        ILogger<FolderPurchaseInvoiceImporter> logger)
    {
        _bookmarkStore = bookmarkStore;
        _storageAccessor = storageAccessor;
        _invoiceXmlService = invoiceXmlService;
        _logger = logger;
    }

    public string ImporterKey => Key;

    public async Task<ErrorOr<IReadOnlyList<PurchaseInvoiceDto>>> FetchPendingAsync(
        CompanyId companyId,
        CancellationToken cancellationToken = default)
    {
        var storageProvider = _storageAccessor.GetStorageProvider();
        // A missing storage provider is an error, while a missing bookmark or folder below just
        // yields an empty list.
        if (storageProvider is null)
        {
            return Error.Failure("FolderImporter.NoStorage", "Il provider di storage non è disponibile.");
        }

        var bookmark = await _bookmarkStore.GetBookmarkAsync(cancellationToken);
        // If no folder has been chosen yet, nothing is pending, so the caller gets an empty list
        // rather than an error.
        if (string.IsNullOrWhiteSpace(bookmark))
        {
            return Array.Empty<PurchaseInvoiceDto>();
        }

        try
        {
            var folder = await storageProvider.OpenFolderBookmarkAsync(bookmark);
            if (folder is null)
            {
                return Array.Empty<PurchaseInvoiceDto>();
            }

            var invoices = new List<PurchaseInvoiceDto>();

            await foreach (var item in folder.GetItemsAsync())
            {
                // Subfolders and non-XML files are skipped, and the check ignores case, so "A.XML"
                // is read. Subfolders are not searched.
                if (item is not IStorageFile file ||
                    !file.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The stream and reader are disposed at the end of each iteration, before the next
                // file is opened.
                await using var stream = await file.OpenReadAsync();
                using var reader = new StreamReader(stream);
                var xml = await reader.ReadToEndAsync(cancellationToken);

                var parsed = await MapXmlAsync(xml, file.Name, companyId);
                // One bad file does not stop the rest, and only its first error is logged.
                if (parsed.IsError)
                {
                    _logger.LogWarning(
                        "Impossibile importare il file XML {FileName}: {Error}",
                        file.Name,
                        parsed.FirstError.Description);
                    continue;
                }

                invoices.Add(parsed.Value);
            }

            return invoices;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Errore durante la lettura della cartella di importazione delle fatture passive.");
            return Error.Failure("FolderImporter.ReadError", exception.Message);
        }
    }

    /// <summary>
    /// The work is synchronous, so the result is wrapped with Task.FromResult.
    /// </summary>
    private Task<ErrorOr<PurchaseInvoiceDto>> MapXmlAsync(
        string xml,
        string sourceName,
        CompanyId companyId)
    {
        var deserialized = _invoiceXmlService.Deserialize(xml);
        if (deserialized.IsError)
        {
            // Deserialization errors are passed on unchanged.
            return Task.FromResult<ErrorOr<PurchaseInvoiceDto>>(deserialized.Errors);
        }

        return Task.FromResult(MapInvoice(deserialized.Value, xml, sourceName, companyId));
    }

    /// <summary>
    /// Only the first body is mapped, and any further bodies in the file are ignored.
    /// </summary>
    internal static ErrorOr<PurchaseInvoiceDto> MapInvoice(
        Xml.Models.FatturaElettronicaType invoice,
        string xml,
        string sourceName,
        CompanyId companyId)
    {
        if (invoice.FatturaElettronicaBody.Count == 0)
        {
            // For example, a file "a.xml" with no bodies gives a validation error that names
            // "a.xml".
            return Error.Validation("PurchaseInvoice.Xml", $"Il file '{sourceName}' non contiene corpi fattura.");
        }

        var body = invoice.FatturaElettronicaBody[0];
        // The supplier may come back null, and the invoice is still returned without it.
        var supplier = MapSupplier(invoice.FatturaElettronicaHeader.CedentePrestatore);
        var document = body.DatiGenerali.DatiGeneraliDocumento;
        // VAT rate and nature come from each line's own data. A missing quantity defaults to 1,
        // and only the first discount percentage is kept.
        var lines = body.DatiBeniServizi.DettaglioLinee
            .Select(line => new PurchaseInvoiceLineDto(
                (int)line.NumeroLinea,
                line.Descrizione ?? string.Empty,
                line.Quantita ?? 1m,
                line.UnitaMisura,
                line.PrezzoUnitario,
                document.Divisa,
                line.AliquotaIva,
                line.Natura?.ToString(),
                line.ScontoMaggiorazione.FirstOrDefault()?.Percentuale))
            .ToList();

        // The raw XML text is stored in the record, and the document date drops its time part
        // through DateOnly.FromDateTime.
        var dto = new PurchaseInvoiceDto(
            document.Numero,
            DateOnly.FromDateTime(document.Data),
            null,
            document.Divisa,
            xml,
            Key,
            supplier,
            lines);

        return dto;
    }

    private static PartySnapshot? MapSupplier(Xml.Models.CedentePrestatoreType supplier)
    {
        var anagrafica = supplier.DatiAnagrafici.Anagrafica;
        var denominazione = anagrafica.Denominazione;
        var nome = anagrafica.Nome;
        var cognome = anagrafica.Cognome;

        // With no VAT id, the country falls back to "IT" and the VAT number is null. Otherwise the
        // country code is prefixed to the code, so "IT" and "01234567890" give "IT01234567890".
        var snapshotResult = PartySnapshot.Create(
            supplier.DatiAnagrafici.IdFiscaleIva?.IdPaese ?? "IT",
            supplier.DatiAnagrafici.IdFiscaleIva is null
                ? null
                : $"{supplier.DatiAnagrafici.IdFiscaleIva.IdPaese}{supplier.DatiAnagrafici.IdFiscaleIva.IdCodice}",
            supplier.DatiAnagrafici.CodiceFiscale,
            denominazione,
            nome,
            cognome,
            Enum.TryParse<TaxRegime>(supplier.DatiAnagrafici.RegimeFiscale.ToString(), out var regime) ? regime : null,
            supplier.Sede.Indirizzo,
            supplier.Sede.NumeroCivico,
            supplier.Sede.Cap,
            supplier.Sede.Comune,
            supplier.Sede.Provincia,
            supplier.Sede.Nazione);

        // A failed snapshot becomes null, so an invalid supplier never blocks the import.
        return snapshotResult.IsError ? null : snapshotResult.Value;
    }
}
