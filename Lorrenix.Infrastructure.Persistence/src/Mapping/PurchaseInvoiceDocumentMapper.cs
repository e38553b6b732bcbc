using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class PurchaseInvoiceDocumentMapper
{
    // ── Entity → Document ──────────────────────────────────────────────────────

    internal static PurchaseInvoiceDocument ToDocument(
        PurchaseInvoice                     invoice,
        DateTime?                           existingCreatedAt = null)
    {
        // With existingCreatedAt null, CreatedAt becomes the current UTC time; callers saving an
        // existing invoice must pass its stored value or the creation time is replaced.
        var doc = new PurchaseInvoiceDocument
        {
            Id                       = invoice.Id,
            CompanyId                = invoice.CompanyId.ToString(),
            Status                   = invoice.Status.ToString(),
            SupplierId               = invoice.SupplierId?.Value.ToString(),
            SupplierDocumentNumber   = invoice.SupplierDocumentNumber,
            IssueDate                = invoice.IssueDate,
            ReceiptDate              = invoice.ReceiptDate,
            Currency                 = invoice.Currency,
            CreatedAt                = existingCreatedAt ?? DateTime.UtcNow,
            Supplier                 = invoice.Supplier is not null ? MapParty(invoice.Supplier) : null,
            OriginalXml              = invoice.OriginalXml,
            ImportSource             = invoice.ImportSource,
            Lines                    = invoice.Lines.Select(MapLine).ToList(),
        };

        return doc;
    }

    // ── Document → Entity ──────────────────────────────────────────────────────

    internal static ErrorOr<PurchaseInvoice> ToDomain(PurchaseInvoiceDocument doc)
    {
        // An unrecognised status returns a Failure error rather than throwing; the TryParse
        // overload is case-sensitive and also accepts numeric text.
        if (!Enum.TryParse<PurchaseInvoiceStatus>(doc.Status, out var status))
            return Error.Failure("PurchaseInvoice.InvalidStatus",
                $"Stato fattura passiva non riconosciuto: {doc.Status}");

        // A missing supplier snapshot stays null; only a present one is validated.
        PartySnapshot? supplier = null;
        if (doc.Supplier is not null)
        {
            var supplierResult = ToPartySnapshot(doc.Supplier);
            // A supplier error ends the mapping here, before any line is read, and the error list
            // converts to the returned ErrorOr.
            if (supplierResult.IsError) return supplierResult.Errors;
            supplier = supplierResult.Value;
        }

        var lines = new List<PurchaseInvoiceLine>();
        // Lines are rebuilt in stored order, and each uses its own stored currency, separate from
        // the invoice-level Currency.
        foreach (var lineDoc in doc.Lines)
        {
            var money = Money.Of(lineDoc.UnitPrice, lineDoc.Currency);
            var line  = new PurchaseInvoiceLine(
                LineNumber:      lineDoc.LineNumber,
                Description:     lineDoc.Description,
                Quantity:        lineDoc.Quantity,
                UnitOfMeasure:   lineDoc.UnitOfMeasure,
                UnitPrice:       money,
                VatRate:         lineDoc.VatRate,
                VatNature:       lineDoc.VatNature,
                DiscountPercent: lineDoc.DiscountPercent);
            lines.Add(line);
        }

        // Status, supplier and lines are passed already parsed; whatever Reconstitute returns is
        // passed straight back to the caller.
        return PurchaseInvoice.Reconstitute(
            id:                      doc.Id,
            companyId:               CompanyId.Parse(doc.CompanyId),
            status:                  status,
            supplierId:              doc.SupplierId is not null
                                         ? CustomerId.Parse(doc.SupplierId)
                                         : null,
            supplierDocumentNumber:  doc.SupplierDocumentNumber,
            issueDate:               doc.IssueDate,
            receiptDate:             doc.ReceiptDate,
            currency:                doc.Currency,
            supplier:                supplier,
            originalXml:             doc.OriginalXml,
            importSource:            doc.ImportSource,
            lines:                   lines);
    }

    // ── Private helpers ─────────────────────────────────────────────────────────

    private static PurchaseInvoiceLineDocument MapLine(PurchaseInvoiceLine line) => new()
    {
        LineNumber      = line.LineNumber,
        Description     = line.Description,
        Quantity        = line.Quantity,
        UnitOfMeasure   = line.UnitOfMeasure,
        UnitPrice       = line.UnitPrice.Amount,
        Currency        = line.UnitPrice.Currency,
        VatRate         = line.VatRate,
        VatNature       = line.VatNature,
        DiscountPercent = line.DiscountPercent,
    };

    /// <summary>
    /// TaxRegime is written by name, and a null regime stays null; ToPartySnapshot parses it back.
    /// </summary>
    private static PartySnapshotDocument MapParty(PartySnapshot party) => new()
    {
        CountryCode    = party.CountryCode,
        VatId          = party.VatId,
        FiscalCode     = party.FiscalCode,
        CompanyName    = party.CompanyName,
        FirstName      = party.FirstName,
        LastName       = party.LastName,
        TaxRegime      = party.TaxRegime?.ToString(),
        Street         = party.Street,
        StreetNumber   = party.StreetNumber,
        PostalCode     = party.PostalCode,
        City           = party.City,
        Province       = party.Province,
        AddressCountry = party.AddressCountry,
        Email          = party.Email,
        SdiCode        = party.SdiCode,
        PecAddress     = party.PecAddress,
    };

    private static ErrorOr<PartySnapshot> ToPartySnapshot(PartySnapshotDocument doc)
    {
        TaxRegime? taxRegime = null;
        // A null regime is allowed; only a stored name has to parse, and an unknown one returns a
        // Failure before PartySnapshot.Create runs.
        if (doc.TaxRegime is not null)
        {
            if (!Enum.TryParse<TaxRegime>(doc.TaxRegime, out var tr))
                return Error.Failure("PurchaseInvoice.InvalidTaxRegime",
                    $"Regime fiscale non riconosciuto: {doc.TaxRegime}");
            taxRegime = tr;
        }

        return PartySnapshot.Create(
            countryCode:    doc.CountryCode,
            vatId:          doc.VatId,
            fiscalCode:     doc.FiscalCode,
            companyName:    doc.CompanyName,
            firstName:      doc.FirstName,
            lastName:       doc.LastName,
            taxRegime:      taxRegime,
            street:         doc.Street,
            streetNumber:   doc.StreetNumber,
            postalCode:     doc.PostalCode,
            city:           doc.City,
            province:       doc.Province,
            addressCountry: doc.AddressCountry,
            email:          doc.Email,
            sdiCode:        doc.SdiCode,
            pecAddress:     doc.PecAddress);
    }
}
