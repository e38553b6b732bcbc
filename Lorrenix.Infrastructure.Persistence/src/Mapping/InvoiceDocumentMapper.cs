using System.Linq;
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

/// <summary>
/// Traduce fra il domain <see cref="Invoice"/> e il BLite document
/// <see cref="InvoiceDocument"/> usato su disco. Tutte le enum sono persistite
/// come stringa per evidenziare con la query language i valori.
/// </summary>
internal static class InvoiceDocumentMapper
{
    internal static InvoiceDocument ToDocument(Invoice invoice, DateTime? existingCreatedAt = null)
    {
        // A missing stamp is stored as a null `StampAmount`. The other optional parts become null
        // documents. `Lines` and `Payments` are materialised into lists in their domain order.
        return new InvoiceDocument
        {
            Id = invoice.Id,
            Type = invoice.Type.ToString(),
            Status = invoice.Status.ToString(),
            CustomerId = invoice.CustomerId?.ToString(),
            CompanyId = invoice.CompanyId.ToString(),
            Number = invoice.Number,
            IssueDate = invoice.IssueDate,
            ReceiptDate = invoice.ReceiptDate,
            Currency = invoice.Currency,
            Description = invoice.Description,
            CreatedAt = existingCreatedAt ?? DateTime.UtcNow,
            Supplier = invoice.Supplier is { } s ? MapParty(s) : null,
            Customer = invoice.Customer is { } c ? MapParty(c) : null,
            Lines = invoice.Lines.Select(MapLine).ToList(),
            Payments = invoice.Payments.Select(MapPayment).ToList(),
            WithholdingTax = invoice.WithholdingTax is { } wt ? MapWithholdingTax(wt) : null,
            StampAmount = invoice.Stamp?.Amount,
            Rivalsa = invoice.Rivalsa is { } rv ? MapRivalsa(rv) : null,
            TransmissionData = invoice.TransmissionData is { } td ? MapTransmission(td) : null,
            SdiTracking = invoice.SdiTracking is { } st ? MapSdiTracking(st) : null,
            XmlContent = invoice.XmlContent,
            EnqueuedSts = invoice.EnqueuedSts,
        };
    }

    private static InvoiceLineDocument MapLine(InvoiceLine l) => new()
    {
        LineNumber = l.LineNumber,
        Description = l.Description,
        Quantity = l.Quantity,
        UnitOfMeasure = l.UnitOfMeasure,
        UnitPrice = l.UnitPrice.Amount,
        VatRate = l.VatRate,
        VatNature = l.VatNature,
        DiscountPercent = l.DiscountPercent,
    };

    /// <summary>
    /// The method is stored as the enum member name. Renaming a `PaymentMethod` member makes older
    /// documents fail to load with `Invoice.InvalidPaymentMethod`.
    /// </summary>
    private static PaymentInfoDocument MapPayment(PaymentInfo p) => new()
    {
        Method = p.Method.ToString(),
        DueDate = p.DueDate,
        Amount = p.Amount.Amount,
        Iban = p.Iban,
        BankName = p.BankName,
        PaidDate = p.PaidDate,
        PaymentDetails = p.PaymentDetails,
        CashRegister = p.CashRegister,
    };

    /// <summary>
    /// A null `TaxRegime` stays null here. `ToPartySnapshot` reads null as "no regime" rather than
    /// as an error.
    /// </summary>
    private static PartySnapshotDocument MapParty(PartySnapshot p) => new()
    {
        CountryCode = p.CountryCode,
        VatId = p.VatId,
        FiscalCode = p.FiscalCode,
        CompanyName = p.CompanyName,
        FirstName = p.FirstName,
        LastName = p.LastName,
        TaxRegime = p.TaxRegime?.ToString(),
        Street = p.Street,
        StreetNumber = p.StreetNumber,
        PostalCode = p.PostalCode,
        City = p.City,
        Province = p.Province,
        AddressCountry = p.AddressCountry,
        Email = p.Email,
        SdiCode = p.SdiCode,
        PecAddress = p.PecAddress,
    };

    /// <summary>
    /// The withholding type is stored by name, and the taxable base without its currency.
    /// </summary>
    private static WithholdingTaxDocument MapWithholdingTax(WithholdingTax wt) => new()
    {
        Type = wt.Type.ToString(),
        TaxableAmount = wt.TaxableAmount.Amount,
        Rate = wt.Rate,
        PaymentReason = wt.PaymentReason,
    };

    /// <summary>
    /// Only the amount of the rivalsa taxable base is kept. The currency comes back from the
    /// invoice.
    /// </summary>
    private static RivalsaDocument MapRivalsa(Rivalsa rv) => new()
    {
        TipoCassa = rv.TipoCassa,
        Rate = rv.Rate,
        TaxableBase = rv.TaxableBase.Amount,
        VatRate = rv.VatRate,
        SubjectToWithholding = rv.SubjectToWithholding,
    };

    /// <summary>
    /// The format is stored by name and parsed back as `TransmissionFormat` when loading.
    /// </summary>
    private static TransmissionDataDocument MapTransmission(TransmissionData td) => new()
    {
        ProgressiveId = td.ProgressiveId,
        Format = td.Format.ToString(),
        DestinationCode = td.DestinationCode,
        PecDestination = td.PecDestination,
        SenderKey = td.SenderKey,
    };

    /// <summary>
    /// Fields are copied as they are. On load, a default `LastSyncedAtUtc` is turned back into
    /// null.
    /// </summary>
    private static SdiTrackingDocument MapSdiTracking(SdiTracking st) => new()
    {
        LastStato = st.LastStato,
        LastMessage = st.LastMessage,
        SdiFileName = st.SdiFileName,
        LastUpdatedAt = st.LastUpdatedAt,
        LastSyncedAtUtc = st.LastSyncedAtUtc,
    };

    // ---------------------- DOC → DOMAIN ----------------------

    internal static ErrorOr<Invoice> ToDomain(InvoiceDocument doc)
    {
        // Enum names are checked first, so a bad type or status stops loading before anything else
        // is built. `Enum.TryParse` also accepts numeric strings, and a null value simply fails.
        if (!Enum.TryParse<InvoiceType>(doc.Type, out var type))
            return Error.Failure("Invoice.InvalidType", $"Tipo fattura non riconosciuto: {doc.Type}");
        if (!Enum.TryParse<InvoiceStatus>(doc.Status, out var status))
            return Error.Failure("Invoice.InvalidStatus", $"Stato fattura non riconosciuto: {doc.Status}");

        // The customer id is optional. A null or empty value means no customer, but a non-empty
        // value that is not a ULID is an error.
        CustomerId? customerId = null;
        if (!string.IsNullOrEmpty(doc.CustomerId))
        {
            if (!Ulid.TryParse(doc.CustomerId, out var cUlid))
                return Error.Failure("Invoice.InvalidCustomerId", $"CustomerId non valido: {doc.CustomerId}");
            customerId = new CustomerId(cUlid);
        }

        CompanyId companyId;
        // Unlike the customer id, a missing or unparseable company id does not fail. It gets a
        // fresh `CompanyId.New()`, so each load of such a document yields a different company id.
        if (string.IsNullOrEmpty(doc.CompanyId) || !Ulid.TryParse(doc.CompanyId, out var coUlid))
            companyId = CompanyId.New();
        else
            companyId = new CompanyId(coUlid);

        var lines = new List<InvoiceLine>();
        foreach (var lineDoc in doc.Lines)
        {
            var unitPrice = Money.Of(lineDoc.UnitPrice, doc.Currency);
            var lineResult = InvoiceLine.Create(
                lineDoc.LineNumber, lineDoc.Description, lineDoc.Quantity, unitPrice,
                lineDoc.VatRate, lineDoc.VatNature, lineDoc.UnitOfMeasure, lineDoc.DiscountPercent);
            if (lineResult.IsError)
                return Error.Failure(
                    "Invoice.InvalidLine",
                    $"Riga {lineDoc.LineNumber} non valida: {string.Join(", ", lineResult.Errors.Select(e => e.Description))}");
            lines.Add(lineResult.Value);
        }

        // Payments are checked like lines, but the merged message holds only the error
        // descriptions and does not say which payment failed.
        var payments = new List<PaymentInfo>();
        foreach (var pay in doc.Payments)
        {
            if (!Enum.TryParse<PaymentMethod>(pay.Method, out var method))
                return Error.Failure("Invoice.InvalidPaymentMethod", $"Modalità pagamento non riconosciuta: {pay.Method}");
            var amount = Money.Of(pay.Amount, doc.Currency);
            var payResult = PaymentInfo.Create(
                method, amount, pay.DueDate,
                pay.Iban, pay.BankName, pay.PaidDate, pay.PaymentDetails, pay.CashRegister);
            if (payResult.IsError)
                return Error.Failure(
                    "Invoice.InvalidPayment",
                    string.Join(", ", payResult.Errors.Select(e => e.Description)));
            payments.Add(payResult.Value);
        }

        // Both parties go through `ToPartySnapshot`. Its errors are returned unchanged, and they
        // convert implicitly to `ErrorOr<Invoice>`.
        PartySnapshot? supplier = null;
        if (doc.Supplier is { } supplierDoc)
        {
            var r = ToPartySnapshot(supplierDoc);
            if (r.IsError) return r.Errors;
            supplier = r.Value;
        }

        PartySnapshot? customer = null;
        if (doc.Customer is { } customerDoc)
        {
            var r = ToPartySnapshot(customerDoc);
            if (r.IsError) return r.Errors;
            customer = r.Value;
        }

        // The type is parsed before `WithholdingTax.Create` runs, so an unknown name and a failed
        // validation give different error codes.
        WithholdingTax? withholdingTax = null;
        if (doc.WithholdingTax is { } wtDoc)
        {
            if (!Enum.TryParse<WithholdingTaxType>(wtDoc.Type, out var wtType))
                return Error.Failure("Invoice.InvalidWithholdingType", $"Tipo ritenuta non riconosciuto: {wtDoc.Type}");
            var taxable = Money.Of(wtDoc.TaxableAmount, doc.Currency);
            var wtResult = WithholdingTax.Create(wtType, taxable, wtDoc.Rate, wtDoc.PaymentReason);
            if (wtResult.IsError) return wtResult.Errors;
            withholdingTax = wtResult.Value;
        }

        // A null `StampAmount` means no stamp. Otherwise only `Money.Of` runs, with no further
        // factory check.
        Money? stamp = doc.StampAmount.HasValue
            ? Money.Of(doc.StampAmount.Value, doc.Currency)
            : null;

        // The rivalsa base is rebuilt with the invoice currency before `Rivalsa.Create` validates
        // it.
        Rivalsa? rivalsa = null;
        if (doc.Rivalsa is { } rvDoc)
        {
            var base_ = Money.Of(rvDoc.TaxableBase, doc.Currency);
            var rvResult = Rivalsa.Create(rvDoc.TipoCassa, rvDoc.Rate, base_, rvDoc.VatRate, rvDoc.SubjectToWithholding);
            if (rvResult.IsError) return rvResult.Errors;
            rivalsa = rvResult.Value;
        }

        TransmissionData? transmissionData = null;
        if (doc.TransmissionData is { } tdDoc)
        {
            // An unknown format name fails with `Invoice.InvalidFormat` before
            // `TransmissionData.Create` is called.
            if (!Enum.TryParse<TransmissionFormat>(tdDoc.Format, out var fmt))
                return Error.Failure("Invoice.InvalidFormat", $"Formato trasmissione non riconosciuto: {tdDoc.Format}");
            var tdResult = TransmissionData.Create(tdDoc.ProgressiveId, fmt, tdDoc.DestinationCode, tdDoc.PecDestination, tdDoc.SenderKey);
            if (tdResult.IsError) return tdResult.Errors;
            transmissionData = tdResult.Value;
        }

        SdiTracking? sdiTracking = null;
        if (doc.SdiTracking is { } stDoc)
        {
            // `SdiTracking.Create` returns its value directly, so there is no error branch here. A
            // default `DateTime` sync time, meaning it was never set, becomes null instead of a
            // real date.
            sdiTracking = SdiTracking.Create(
                lastStato: stDoc.LastStato,
                lastMessage: stDoc.LastMessage,
                sdiFileName: stDoc.SdiFileName,
                lastUpdatedAt: stDoc.LastUpdatedAt,
                lastSyncedAtUtc: stDoc.LastSyncedAtUtc == default ? (DateTime?)null : stDoc.LastSyncedAtUtc);
        }

        // Arguments are positional, and their order differs from the document's field order. Any
        // change to the `Reconstitute` signature must be matched here argument by argument.
        return Invoice.Reconstitute(
            doc.Id, type, status, customerId, companyId, doc.Number,
            doc.IssueDate, doc.ReceiptDate, doc.Currency, doc.Description,
            supplier, customer, withholdingTax, stamp, transmissionData, lines,
            payments, doc.XmlContent, sdiTracking, rivalsa, doc.EnqueuedSts);
    }

    /// <summary>
    /// Only a null `TaxRegime` means "no regime". An empty string goes to `TryParse`, fails, and
    /// returns `Invoice.InvalidTaxRegime`. Validation errors from `PartySnapshot.Create` are
    /// returned as they are.
    /// </summary>
    private static ErrorOr<PartySnapshot> ToPartySnapshot(PartySnapshotDocument d)
    {
        TaxRegime? regime = null;
        if (d.TaxRegime is not null)
        {
            if (!Enum.TryParse<TaxRegime>(d.TaxRegime, out var parsed))
                return Error.Failure("Invoice.InvalidTaxRegime", $"Regime fiscale non riconosciuto: {d.TaxRegime}");
            regime = parsed;
        }

        return PartySnapshot.Create(
            d.CountryCode, d.VatId, d.FiscalCode, d.CompanyName, d.FirstName, d.LastName, regime,
            d.Street, d.StreetNumber, d.PostalCode, d.City, d.Province, d.AddressCountry,
            d.Email, d.SdiCode, d.PecAddress);
    }
}
