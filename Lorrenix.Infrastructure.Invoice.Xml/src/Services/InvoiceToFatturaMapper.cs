/*
 * Converts a domain invoice into the FatturaElettronica XML model, or returns a validation error
 * when the supplier or customer is missing. Map checks both parties first. It then builds the
 * header (transmission data, supplier, customer) and one body (general data, lines with VAT
 * summaries, optional payment data) through private builders that share no state. Every amount
 * goes through D so it has a fixed scale, and text fields go through Truncate with a limit per
 * field. Switch helpers map domain enums and codes, and unlisted values fall back to a default
 * code.
 */
using ErrorOr;
using System.Globalization;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Invoice.Xml.Models;

namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

internal static class InvoiceToFatturaMapper
{
    /// <summary>
    /// Both party checks must come first. BuildDatiTrasmissione dereferences Supplier with the
    /// null-forgiving operator, and BuildCessionario reads Customer with no check of its own. A
    /// returned Error converts implicitly to the ErrorOr result.
    /// </summary>
    internal static ErrorOr<FatturaElettronicaType> Map(Domain.Invoices.Invoice invoice)
    {
        if (invoice.Supplier is null)
            return Error.Validation("InvoiceXml.NoSupplier", "Il cedente/prestatore è obbligatorio per generare l'XML FatturaPA.");

        if (invoice.Customer is null)
            return Error.Validation("InvoiceXml.NoCustomer", "Il cessionario/committente è obbligatorio per generare l'XML FatturaPA.");

        // One format value feeds two places: FormatoTrasmissione in the header and Versione on the
        // root element.
        var formato = ResolveFormato(invoice.Type);
        var tipoDoc = ResolveType(invoice.Type);

        var header = new FatturaElettronicaHeaderType
        {
            DatiTrasmissione = BuildDatiTrasmissione(invoice, formato),
            CedentePrestatore = BuildCedente(invoice.Supplier),
            CessionarioCommittente = BuildCessionario(invoice.Customer)
        };

        var body = new FatturaElettronicaBodyType
        {
            DatiGenerali = BuildDatiGenerali(invoice, tipoDoc),
            DatiBeniServizi = BuildDatiBeniServizi(invoice)
        };

        // DatiPagamento stays empty when there are no payments. Otherwise it gets exactly one
        // block that lists every payment.
        if (invoice.Payments.Count > 0)
            body.DatiPagamento.Add(BuildDatiPagamento(invoice));

        // The body collection always holds exactly one body, so one invoice maps to one document.
        return new FatturaElettronicaType
        {
            Versione = formato,
            FatturaElettronicaHeader = header,
            FatturaElettronicaBody = { body }
        };
    }

    // ── Dati Trasmissione ───────────────────────────────────────────────────
    private static DatiTrasmissioneType BuildDatiTrasmissione(
        Domain.Invoices.Invoice invoice,
        FormatoTrasmissioneType formato)
    {
        var ts = invoice.TransmissionData;
        // Explicit transmission data wins over the customer's own codes. For example, with no
        // TransmissionData and a customer SdiCode, that code is used. With neither, a fixed
        // default is written. The PEC address follows the same order but may end up null.
        var codiceDestinatario = ts?.DestinationCode ?? invoice.Customer?.SdiCode ?? "0000000";
        var pecDestinatario = ts?.PecDestination ?? invoice.Customer?.PecAddress;

        // IdTrasmittente uses the supplier's VAT id, then its fiscal code, then a fixed
        // placeholder. ProgressivoInvio gets a fixed default when no transmission data exists.
        return new DatiTrasmissioneType
        {
            IdTrasmittente = new IdFiscaleType
            {
                IdPaese = invoice.Supplier!.CountryCode,
                IdCodice = invoice.Supplier!.VatId ?? invoice.Supplier.FiscalCode ?? "00000000000"
            },
            ProgressivoInvio = ts?.ProgressiveId ?? "00001",
            FormatoTrasmissione = formato,
            CodiceDestinatario = codiceDestinatario,
            PecDestinatario = pecDestinatario
        };
    }

    // ── Cedente ─────────────────────────────────────────────────────────────
    private static CedentePrestatoreType BuildCedente(PartySnapshot s) => new()
    {
        DatiAnagrafici = new DatiAnagraficiCedenteType
        {
            IdFiscaleIva = s.VatId is null
                ? new IdFiscaleType { IdPaese = s.CountryCode, IdCodice = s.FiscalCode ?? "0" }
                : new IdFiscaleType { IdPaese = s.CountryCode, IdCodice = s.VatId },

            CodiceFiscale = s.FiscalCode,
            Anagrafica = BuildAnagrafica(s),
            RegimeFiscale = MapTaxRegime(s.TaxRegime)
        },
        Sede = BuildIndirizzo(s)
    };

    // ── Cessionario ─────────────────────────────────────────────────────────
    private static CessionarioCommittenteType BuildCessionario(PartySnapshot s) => new()
    {
        DatiAnagrafici = new DatiAnagraficiCessionarioType
        {
            IdFiscaleIva = s.VatId is null ? null : new IdFiscaleType
            {
                IdPaese = s.CountryCode,
                IdCodice = s.VatId
            },
            CodiceFiscale = s.FiscalCode,
            Anagrafica = BuildAnagrafica(s)
        },
        Sede = BuildIndirizzo(s)
    };

    /// <summary>
    /// A non-blank company name selects Denominazione, with a Truncate limit of 80. Otherwise the
    /// person's first and last names fill Nome and Cognome, limit 60 each, and either may stay
    /// null.
    /// </summary>
    private static AnagraficaType BuildAnagrafica(PartySnapshot s) =>
        string.IsNullOrWhiteSpace(s.CompanyName)
            ? new AnagraficaType
            {
                Nome = s.FirstName?.Truncate(60),
                Cognome = s.LastName?.Truncate(60)
            }
            : new AnagraficaType
            {
                Denominazione = s.CompanyName.Truncate(80)
            };

    /// <summary>
    /// The street number keeps only characters with codes below 128, is then trimmed and limited to
    /// 8, and becomes null when blank. Province is kept only when it has exactly two characters:
    /// "mi" becomes "MI", while "Milano" gives null.
    /// </summary>
    private static IndirizzoType BuildIndirizzo(PartySnapshot s) => new()
    {
        Indirizzo = s.Street.Truncate(60),
        NumeroCivico = string.IsNullOrWhiteSpace(s.StreetNumber)
            ? null
            : new string(s.StreetNumber.Where(c => c < 128).ToArray()).Trim().Truncate(8),
        Cap = NormalizeCAP(s.PostalCode),
        Comune = s.City.Truncate(60),
        Provincia = s.Province?.Length == 2 ? s.Province.ToUpperInvariant() : null,
        Nazione = s.AddressCountry
    };

    // ── Dati Generali ───────────────────────────────────────────────────────
    private static DatiGeneraliType BuildDatiGenerali(
        Domain.Invoices.Invoice invoice,
        TipoDocumentoType tipoDoc)
    {
        // Data is the issue date at midnight. The document total goes through D, so it carries
        // exactly two decimals.
        var generali = new DatiGeneraliDocumentoType
        {
            TipoDocumento = tipoDoc,
            Divisa = invoice.Currency,
            Data = invoice.IssueDate.ToDateTime(TimeOnly.MinValue),
            Numero = invoice.Number.Truncate(20),
            ImportoTotaleDocumento = D(invoice.GrossTotal.Amount)
        };

        // The description becomes a single Causale entry, limit 200. A blank description adds
        // none.
        if (!string.IsNullOrWhiteSpace(invoice.Description))
            generali.Causale.Add(invoice.Description.Truncate(200));

        // Ritenuta
        if (invoice.WithholdingTax is { } ritenuta)
        {
            // The payment reason is parsed case-insensitively into CausalePagamentoType. Blank or
            // unrecognised text becomes A, see ParseCausalePagamento.
            generali.DatiRitenuta.Add(new DatiRitenutaType
            {
                TipoRitenuta = MapWithholdingType(ritenuta.Type),
                ImportoRitenuta = D(ritenuta.Amount.Amount),
                AliquotaRitenuta = D(ritenuta.Rate),
                CausalePagamento = ParseCausalePagamento(ritenuta.PaymentReason)
            });
        }

        // Bollo virtuale
        if (invoice.Stamp is { } bollo)
        {
            // Whenever the invoice has a stamp, it is written as a virtual stamp with the stamp
            // amount.
            generali.DatiBollo = new DatiBolloType
            {
                BolloVirtuale = BolloVirtualeType.Si,
                ImportoBollo = D(bollo.Amount)
            };
        }

        return new DatiGeneraliType { DatiGeneraliDocumento = generali };
    }

    // ── Dati Beni/Servizi ───────────────────────────────────────────────────
    private static DatiBeniServiziType BuildDatiBeniServizi(Domain.Invoices.Invoice invoice)
    {
        // Line details and VAT summaries come straight from the invoice. Nothing here recomputes
        // totals or checks that the summaries match the lines.
        var result = new DatiBeniServiziType();

        foreach (var line in invoice.Lines)
        {
            // The quantity keeps its own scale, clamped to the range 2..8. For example, 3 (scale
            // 0) becomes 3.00, 1.125 stays 1.125, and a value with 10 decimals is rounded to 8.
            // Prices and the VAT rate use two decimals.
            var detail = new DettaglioLineeType
            {
                NumeroLinea = (ushort)line.LineNumber,
                Descrizione = line.Description.Truncate(1000),
                Quantita = D(line.Quantity, Math.Clamp((int)line.Quantity.Scale, 2, 8)),
                UnitaMisura = line.UnitOfMeasure?.Truncate(10),
                PrezzoUnitario = D(line.UnitPrice.Amount),
                PrezzoTotale = D(line.LineTotal.Amount),
                AliquotaIva = D(line.VatRate)
            };

            // MapVatNature returns null for codes it does not know, so an unrecognised nature also
            // leaves Natura unset.
            if (line.VatNature is not null)
                detail.Natura = MapVatNature(line.VatNature);  // null -> omitted

            // Only a percentage discount is emitted, always as type Sc. A line with no
            // DiscountPercent gets no ScontoMaggiorazione entry.
            if (line.DiscountPercent.HasValue)
            {
                detail.ScontoMaggiorazione.Add(new ScontoMaggiorazioneType
                {
                    Tipo = TipoScontoMaggiorazioneType.Sc,
                    Percentuale = D(line.DiscountPercent.Value)
                });
            }

            result.DettaglioLinee.Add(detail);
        }

        // DatiRiepilogo per aliquota
        foreach (var riep in invoice.VatSummaries)
        {
            // There is one DatiRiepilogo per domain VAT summary, taken in the invoice's order. The
            // nature is handled as on the lines.
            var item = new DatiRiepilogoType
            {
                AliquotaIva = D(riep.VatRate),
                ImponibileImporto = D(riep.TaxableAmount.Amount),
                Imposta = D(riep.VatAmount.Amount)
            };

            if (riep.VatNature is not null)
                item.Natura = MapVatNature(riep.VatNature);  // null -> omitted

            result.DatiRiepilogo.Add(item);
        }

        return result;

    }

    // ── Dati Pagamento ──────────────────────────────────────────────────────
    private static DatiPagamentoType BuildDatiPagamento(Domain.Invoices.Invoice invoice)
    {
        // Two or more payments select Tp01, and exactly one selects Tp02. Zero cannot reach this
        // method because Map only calls it when Payments.Count > 0.
        var pgm = new DatiPagamentoType
        {
            CondizioniPagamento = invoice.Payments.Count > 1
                ? CondizioniPagamentoType.Tp01
                : CondizioniPagamentoType.Tp02
        };

        foreach (var pay in invoice.Payments)
        {
            // IBAN and bank name are copied as given and may be null. Unlisted payment methods map
            // to Mp05 in MapPaymentMethod.
            var dett = new DettaglioPagamentoType
            {
                ModalitaPagamento = MapPaymentMethod(pay.Method),
                ImportoPagamento = D(pay.Amount.Amount),
                Iban = pay.Iban,
                IstitutoFinanziario = pay.BankName
            };

            // The due date is written only when present, at midnight.
            if (pay.DueDate.HasValue)
                dett.DataScadenzaPagamento = pay.DueDate.Value.ToDateTime(TimeOnly.MinValue);

            pgm.DettaglioPagamento.Add(dett);
        }

        return pgm;
    }

    // ── Helpers ─────────────────────────────────────────────────────────────
    private static FormatoTrasmissioneType ResolveFormato(InvoiceType type) =>
        FormatoTrasmissioneType.Fpr12;

    /// <summary>
    /// Each listed invoice type maps to its TipoDocumento code. Any other value falls back to Td01.
    /// </summary>
    private static TipoDocumentoType ResolveType(InvoiceType type) => type switch
    {
        InvoiceType.Invoice => TipoDocumentoType.Td01,
        InvoiceType.CreditNote => TipoDocumentoType.Td04,
        InvoiceType.DebitNote => TipoDocumentoType.Td05,
        InvoiceType.InvoiceDeposit => TipoDocumentoType.Td02,
        InvoiceType.FeeDeposit => TipoDocumentoType.Td03,
        InvoiceType.Fee => TipoDocumentoType.Td06,
        InvoiceType.SelfBilledReverseCharge => TipoDocumentoType.Td16,
        InvoiceType.SelfBilledForeignService => TipoDocumentoType.Td17,
        InvoiceType.SelfBilledIntraCommunity => TipoDocumentoType.Td18,
        InvoiceType.SelfBilledDomesticGoods => TipoDocumentoType.Td19,
        InvoiceType.SelfBilledRegularization => TipoDocumentoType.Td20,
        InvoiceType.SelfBilledExceededPlafond => TipoDocumentoType.Td21,
        InvoiceType.DeferredInvoice => TipoDocumentoType.Td24,
        InvoiceType.DeferredInvoiceB => TipoDocumentoType.Td25,
        InvoiceType.DepreciableAssetsSale => TipoDocumentoType.Td26,
        InvoiceType.SelfConsumption => TipoDocumentoType.Td27,
        _ => TipoDocumentoType.Td01
    };

    /// <summary>
    /// A null regime, or one not listed, falls back to Rf01.
    /// </summary>
    private static RegimeFiscaleType MapTaxRegime(TaxRegime? regime) => regime switch
    {
        TaxRegime.Ordinary => RegimeFiscaleType.Rf01,
        TaxRegime.Minimo => RegimeFiscaleType.Rf02,
        TaxRegime.Agriculture => RegimeFiscaleType.Rf04,
        TaxRegime.SaltAndTobacco => RegimeFiscaleType.Rf05,
        TaxRegime.Matches => RegimeFiscaleType.Rf06,
        TaxRegime.Publishing => RegimeFiscaleType.Rf07,
        TaxRegime.PublicTelephony => RegimeFiscaleType.Rf08,
        TaxRegime.TransportDocuments => RegimeFiscaleType.Rf09,
        TaxRegime.Entertainment => RegimeFiscaleType.Rf10,
        TaxRegime.TravelAgency => RegimeFiscaleType.Rf11,
        TaxRegime.Agritourism => RegimeFiscaleType.Rf12,
        TaxRegime.DoorToDoor => RegimeFiscaleType.Rf13,
        TaxRegime.UsedGoods => RegimeFiscaleType.Rf14,
        TaxRegime.ArtAuction => RegimeFiscaleType.Rf15,
        TaxRegime.VatOnCashPA => RegimeFiscaleType.Rf16,
        TaxRegime.VatOnCash => RegimeFiscaleType.Rf17,
        TaxRegime.Other => RegimeFiscaleType.Rf18,
        TaxRegime.FlatRate => RegimeFiscaleType.Rf19,
        _ => RegimeFiscaleType.Rf01
    };

    /// <summary>
    /// Any payment method not listed maps to Mp05.
    /// </summary>
    private static ModalitaPagamentoType MapPaymentMethod(PaymentMethod method) => method switch
    {
        PaymentMethod.Cash => ModalitaPagamentoType.Mp01,
        PaymentMethod.Cheque => ModalitaPagamentoType.Mp02,
        PaymentMethod.BankCheque => ModalitaPagamentoType.Mp03,
        PaymentMethod.CashAtTreasury => ModalitaPagamentoType.Mp04,
        PaymentMethod.BankTransfer => ModalitaPagamentoType.Mp05,
        PaymentMethod.PromissoryNote => ModalitaPagamentoType.Mp06,
        PaymentMethod.BankSlip => ModalitaPagamentoType.Mp07,
        PaymentMethod.PaymentCard => ModalitaPagamentoType.Mp08,
        PaymentMethod.Riba => ModalitaPagamentoType.Mp12,
        PaymentMethod.DirectDebit => ModalitaPagamentoType.Mp16,
        PaymentMethod.SepaDirectDebit => ModalitaPagamentoType.Mp19,
        PaymentMethod.SepaDirectDebitCore => ModalitaPagamentoType.Mp20,
        PaymentMethod.SepaDirectDebitB2B => ModalitaPagamentoType.Mp21,
        PaymentMethod.PagoPA => ModalitaPagamentoType.Mp23,
        _ => ModalitaPagamentoType.Mp05
    };

    /// <summary>
    /// Any withholding type not listed maps to Rt02.
    /// </summary>
    private static TipoRitenutaType MapWithholdingType(WithholdingTaxType type) => type switch
    {
        WithholdingTaxType.Individual => TipoRitenutaType.Rt01,
        WithholdingTaxType.LegalEntity => TipoRitenutaType.Rt02,
        WithholdingTaxType.Inps => TipoRitenutaType.Rt03,
        WithholdingTaxType.Enasarco => TipoRitenutaType.Rt04,
        WithholdingTaxType.Enpam => TipoRitenutaType.Rt05,
        WithholdingTaxType.Other => TipoRitenutaType.Rt06,
        _ => TipoRitenutaType.Rt02
    };

    /// <summary>
    /// Returns A for null, empty or whitespace input, and also when the text is not an enum name.
    /// For example, "b" gives B because case is ignored.
    /// </summary>
    private static CausalePagamentoType ParseCausalePagamento(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return CausalePagamentoType.A;

        return Enum.TryParse<CausalePagamentoType>(code, ignoreCase: true, out var result)
            ? result
            : CausalePagamentoType.A;
    }

    /// <summary>
    /// Matching is exact and case-sensitive, with dotted codes mapped to undotted members: "N2.1"
    /// gives N21, while "n2" or "N2.10" gives null.
    /// </summary>
    private static NaturaType? MapVatNature(string nature) => nature switch
    {
        "N1"   => NaturaType.N1,
        "N2"   => NaturaType.N2,
        "N2.1" => NaturaType.N21,
        "N2.2" => NaturaType.N22,
        "N3"   => NaturaType.N3,
        "N3.1" => NaturaType.N31,
        "N3.2" => NaturaType.N32,
        "N3.3" => NaturaType.N33,
        "N3.4" => NaturaType.N34,
        "N3.5" => NaturaType.N35,
        "N3.6" => NaturaType.N36,
        "N4"   => NaturaType.N4,
        "N5"   => NaturaType.N5,
        "N6"   => NaturaType.N6,
        "N6.1" => NaturaType.N61,
        "N6.2" => NaturaType.N62,
        "N6.3" => NaturaType.N63,
        "N6.4" => NaturaType.N64,
        "N6.5" => NaturaType.N65,
        "N6.6" => NaturaType.N66,
        "N6.7" => NaturaType.N67,
        "N6.8" => NaturaType.N68,
        "N6.9" => NaturaType.N69,
        "N7"   => NaturaType.N7,
        _      => null  // Unknown natura code -> omit rather than fabricate
    };


    /// <summary>
    /// Keeps only the digits, then pads on the left or cuts to five. For example, "123" becomes
    /// "00123", "20 121" becomes "20121", and "201219" becomes "20121". Null becomes "00000".
    /// </summary>
    private static string NormalizeCAP(string? cap)
        => cap is null ? "00000" : new string(cap.Where(char.IsDigit).ToArray()) is { Length: < 5 } p
            ? p.PadLeft(5, '0')
            : new string(cap.Where(char.IsDigit).ToArray())[..5];

    /// <summary>
    /// Rounds by formatting with a fixed number of decimals and parsing back, so the result also
    /// carries that exact scale. For example, 1.5 becomes 1.50 and 3.14159 becomes 3.14 with the
    /// default of 2 places.
    /// </summary>
    private static decimal D(decimal value, int places = 2)
        => decimal.Parse(value.ToString($"F{places}", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
}
