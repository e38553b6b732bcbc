/*
 * Pulls received invoices from the remote invoicing API and turns each into a PurchaseInvoiceDto.
 * FetchPendingAsync asks the client for the received-only list and picks each entry's XML.
 * MapInvoiceAsync deserializes that XML with the XML service. The static MapInvoice then builds
 * the DTO, and MapSupplier builds its supplier snapshot. A failed list call fails the whole fetch,
 * while an entry that fails to map is logged and left out.
 */
using System.Collections.Generic;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Invoice.Xml.Models;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

internal sealed class FatturaElettronicaApiPurchaseInvoiceImporter(
    IFatturaElettronicaApiClient client,
    IInvoiceXmlService invoiceXmlService,
    ILogger<FatturaElettronicaApiPurchaseInvoiceImporter> logger)
    : IPurchaseInvoiceImporter
{
    /// <summary>
    /// Serves both as ImporterKey and as the ImportSource stamped on every DTO, so the two always
    /// match.
    /// </summary>
    public const string Key = "FatturaElettronicaApi";

    public string ImporterKey => Key;

    public async Task<ErrorOr<IReadOnlyList<PurchaseInvoiceDto>>> FetchPendingAsync(
        CompanyId companyId,
        CancellationToken cancellationToken = default)
    {
        // Only received documents are requested. If the call fails, the client's errors are
        // returned as they are and nothing is mapped.
        ErrorOr<ListaFattureDto> lista = await client.ListaFattureAsync(
            new ListaFattureRequest { SoloRicezioni = true },
            cancellationToken);

        if (lista.IsError)
        {
            return lista.Errors;
        }

        var result = new List<PurchaseInvoiceDto>();

        foreach (FatturaDto invoice in lista.Value.Fatture)
        {
            // The XML field wins over SdiFattura. An entry with neither, or with only whitespace,
            // is skipped without a log entry.
            string? xml = invoice.SdiFatturaXml ?? invoice.SdiFattura;
            if (string.IsNullOrWhiteSpace(xml))
            {
                continue;
            }

            ErrorOr<PurchaseInvoiceDto> mapped = await MapInvoiceAsync(
                invoice,
                xml,
                companyId,
                cancellationToken);

            // A bad entry does not abort the batch: its first error is logged with the API id, so
            // the result may hold fewer DTOs than the list had entries.
            if (mapped.IsError)
            {
                logger.LogWarning(
                    "Impossibile importare la fattura API {InvoiceId}: {Error}",
                    invoice.Id,
                    mapped.FirstError.Description);
                continue;
            }

            result.Add(mapped.Value);
        }

        return result;
    }

    private Task<ErrorOr<PurchaseInvoiceDto>> MapInvoiceAsync(
        FatturaDto apiInvoice,
        string xml,
        CompanyId companyId,
        CancellationToken cancellationToken)
    {
        // Deserialization errors go back unchanged; the work is synchronous and only wrapped in a
        // completed task.
        ErrorOr<FatturaElettronicaType> deserialized = invoiceXmlService.Deserialize(xml);
        if (deserialized.IsError)
        {
            return Task.FromResult<ErrorOr<PurchaseInvoiceDto>>(deserialized.Errors);
        }

        return Task.FromResult(MapInvoice(deserialized.Value, apiInvoice, xml, companyId));
    }

    private static ErrorOr<PurchaseInvoiceDto> MapInvoice(
        FatturaElettronicaType invoice,
        FatturaDto apiInvoice,
        string xml,
        CompanyId companyId)
    {
        // A document without a body yields a validation error. When there are several bodies, only
        // the first is mapped.
        if (invoice.FatturaElettronicaBody.Count == 0)
        {
            return Error.Validation(
                "PurchaseInvoice.Xml",
                $"La fattura API {apiInvoice.Id} non contiene corpi fattura.");
        }

        FatturaElettronicaBodyType body = invoice.FatturaElettronicaBody[0];
        DatiGeneraliDocumentoType document = body.DatiGenerali.DatiGeneraliDocumento;

        PartySnapshot? supplier = MapSupplier(invoice.FatturaElettronicaHeader.CedentePrestatore);

        // Every line takes the document-level currency. A missing quantity becomes 1 and a missing
        // description becomes empty. Of several discount or surcharge entries, only the first
        // one's percentage is kept.
        List<PurchaseInvoiceLineDto> lines = body.DatiBeniServizi.DettaglioLinee
            .Select(line => new PurchaseInvoiceLineDto(
                LineNumber: line.NumeroLinea,
                Description: line.Descrizione ?? string.Empty,
                Quantity: line.Quantita ?? 1m,
                UnitOfMeasure: line.UnitaMisura,
                UnitPrice: line.PrezzoUnitario,
                Currency: document.Divisa,
                VatRate: line.AliquotaIva,
                VatNature: line.Natura?.ToString(),
                DiscountPercent: line.ScontoMaggiorazione.FirstOrDefault()?.Percentuale))
            .ToList();

        // The API's metadata wins over the XML for number and issue date; the XML value is used
        // when the API field is blank.
        string invoiceNumber = !string.IsNullOrWhiteSpace(apiInvoice.NumeroDocumento)
            ? apiInvoice.NumeroDocumento
            : document.Numero;

        DateOnly issueDate = !string.IsNullOrWhiteSpace(apiInvoice.DataDocumento)
            ? DateOnly.Parse(apiInvoice.DataDocumento!)
            : DateOnly.FromDateTime(document.Data);

        // Only the first ten characters are parsed, so any time part is dropped; a blank value
        // leaves the receipt date null.
        DateOnly? receivedDate = string.IsNullOrWhiteSpace(apiInvoice.DataCreazione)
            ? null
            : DateOnly.Parse(apiInvoice.DataCreazione![..10]);

        return new PurchaseInvoiceDto(
            SupplierDocumentNumber: invoiceNumber,
            IssueDate: issueDate,
            ReceiptDate: receivedDate,
            Currency: document.Divisa,
            XmlContent: xml,
            ImportSource: Key,
            Supplier: supplier,
            Lines: lines);
    }

    /// <summary>
    /// Returns null rather than an error when the domain rejects the supplier data, so the invoice
    /// is still imported without a supplier snapshot.
    /// </summary>
    private static PartySnapshot? MapSupplier(CedentePrestatoreType supplier)
    {
        AnagraficaType anagrafica = supplier.DatiAnagrafici.Anagrafica;

        // Without a VAT identifier the country defaults to IT and the VAT id is null. With one,
        // the prefix is joined to the code, so IT plus 01234567890 gives IT01234567890. The tax
        // regime is matched by enum name, and a name that does not match gives null.
        ErrorOr<PartySnapshot> result = PartySnapshot.Create(
            countryCode: supplier.DatiAnagrafici.IdFiscaleIva?.IdPaese ?? "IT",
            vatId: supplier.DatiAnagrafici.IdFiscaleIva is null ? null :
                supplier.DatiAnagrafici.IdFiscaleIva.IdPaese + supplier.DatiAnagrafici.IdFiscaleIva.IdCodice,
            fiscalCode: supplier.DatiAnagrafici.CodiceFiscale,
            companyName: anagrafica.Denominazione,
            firstName: anagrafica.Nome,
            lastName: anagrafica.Cognome,
            taxRegime: Enum.TryParse<TaxRegime>(supplier.DatiAnagrafici.RegimeFiscale.ToString(), out TaxRegime tr) ? tr : null,
            street: supplier.Sede.Indirizzo,
            streetNumber: supplier.Sede.NumeroCivico,
            postalCode: supplier.Sede.Cap,
            city: supplier.Sede.Comune,
            province: supplier.Sede.Provincia,
            addressCountry: supplier.Sede.Nazione);

        return result.IsError ? null : result.Value;
    }
}
