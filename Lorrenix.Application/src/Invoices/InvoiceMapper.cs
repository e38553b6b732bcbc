/*
 * Converts an Invoice domain object into an InvoiceDto by turning ids into strings and each nested
 * value object into its DTO counterpart. ToDto is the one non-private member. It calls the private
 * Map helpers for lines, VAT summaries, payments, parties, withholding tax, rivalsa, transmission
 * data and SDI tracking. Every monetary value goes through MapMoney. Optional sections become null
 * when absent, and collections become new lists.
 */
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices;

internal static class InvoiceMapper
{
    /// <summary>
    /// Optional sub-objects are null-checked before their helper runs, so a missing supplier, stamp
    /// or tracking block gives a null DTO field instead of a call on null. CustomerId uses ?. so an
    /// invoice without a customer id gives a null string. ToList runs each Select at once, so the
    /// DTO holds finished lists and not lazy queries over the entity's collections.
    /// </summary>
    internal static InvoiceDto ToDto(Invoice invoice) =>
        new(
            Id: invoice.Id.ToString(),
            Type: invoice.Type,
            Status: invoice.Status,
            CustomerId: invoice.CustomerId?.ToString(),
            CompanyId: invoice.CompanyId.ToString(),
            Number: invoice.Number,
            IssueDate: invoice.IssueDate,
            ReceiptDate: invoice.ReceiptDate,
            Currency: invoice.Currency,
            Description: invoice.Description,
            Supplier: invoice.Supplier is not null ? MapParty(invoice.Supplier) : null,
            Customer: invoice.Customer is not null ? MapParty(invoice.Customer) : null,
            Lines: invoice.Lines.Select(MapLine).ToList(),
            VatSummaries: invoice.VatSummaries.Select(MapVatSummary).ToList(),
            Payments: invoice.Payments.Select(MapPayment).ToList(),
            WithholdingTax: invoice.WithholdingTax is not null ? MapWithholdingTax(invoice.WithholdingTax) : null,
            Stamp: invoice.Stamp is not null ? MapMoney(invoice.Stamp) : null,
            Rivalsa: invoice.Rivalsa is not null ? MapRivalsa(invoice.Rivalsa) : null,
            TaxableAmount: MapMoney(invoice.TaxableAmount),
            TotalVat: MapMoney(invoice.TotalVat),
            GrossTotal: MapMoney(invoice.GrossTotal),
            NetPayable: MapMoney(invoice.NetPayable),
            TransmissionData: invoice.TransmissionData is not null ? MapTransmission(invoice.TransmissionData) : null,
            SdiTracking: invoice.SdiTracking is not null ? MapSdiTracking(invoice.SdiTracking) : null,
            XmlContent: invoice.XmlContent);

    /// <summary>
    /// Unit price, line total and VAT amount are converted through MapMoney, while rate, nature and
    /// discount are passed through unchanged.
    /// </summary>
    private static InvoiceLineDto MapLine(InvoiceLine l) =>
        new(
            LineNumber: l.LineNumber,
            Description: l.Description,
            Quantity: l.Quantity,
            UnitOfMeasure: l.UnitOfMeasure,
            UnitPrice: MapMoney(l.UnitPrice),
            VatRate: l.VatRate,
            VatNature: l.VatNature,
            DiscountPercent: l.DiscountPercent,
            LineTotal: MapMoney(l.LineTotal),
            VatAmount: MapMoney(l.VatAmount));

    private static VatSummaryDto MapVatSummary(VatSummary vs) =>
        new(
            VatRate: vs.VatRate,
            VatNature: vs.VatNature,
            TaxableAmount: MapMoney(vs.TaxableAmount),
            VatAmount: MapMoney(vs.VatAmount));

    /// <summary>
    /// Only Amount needs conversion; dates, bank data and the cash register value are copied as
    /// they are.
    /// </summary>
    private static PaymentInfoDto MapPayment(PaymentInfo p) =>
        new(
            Method: p.Method,
            DueDate: p.DueDate,
            Amount: MapMoney(p.Amount),
            Iban: p.Iban,
            BankName: p.BankName,
            PaidDate: p.PaidDate,
            PaymentDetails: p.PaymentDetails,
            CashRegister: p.CashRegister);

    /// <summary>
    /// Each party field is copied one to one, so DisplayName comes straight from the snapshot and
    /// is not rebuilt here from the name fields.
    /// </summary>
    private static PartySnapshotDto MapParty(PartySnapshot p) =>
        new(
            CountryCode: p.CountryCode,
            VatId: p.VatId,
            FiscalCode: p.FiscalCode,
            CompanyName: p.CompanyName,
            FirstName: p.FirstName,
            LastName: p.LastName,
            TaxRegime: p.TaxRegime,
            Street: p.Street,
            StreetNumber: p.StreetNumber,
            PostalCode: p.PostalCode,
            City: p.City,
            Province: p.Province,
            AddressCountry: p.AddressCountry,
            DisplayName: p.DisplayName,
            Email: p.Email,
            SdiCode: p.SdiCode,
            PecAddress: p.PecAddress);

    private static WithholdingTaxDto MapWithholdingTax(WithholdingTax wt) =>
        new(
            Type: wt.Type,
            TaxableAmount: MapMoney(wt.TaxableAmount),
            Rate: wt.Rate,
            Amount: MapMoney(wt.Amount),
            PaymentReason: wt.PaymentReason);

    /// <summary>
    /// TaxableBase, Amount and VatAmount go through MapMoney; TipoCassa, both rates and the
    /// withholding flag are passed through unchanged.
    /// </summary>
    private static RivalsaDto MapRivalsa(Rivalsa rv) =>
        new(
            TipoCassa: rv.TipoCassa,
            Rate: rv.Rate,
            TaxableBase: MapMoney(rv.TaxableBase),
            Amount: MapMoney(rv.Amount),
            VatRate: rv.VatRate,
            VatAmount: MapMoney(rv.VatAmount),
            SubjectToWithholding: rv.SubjectToWithholding);

    private static TransmissionDataDto MapTransmission(TransmissionData td) =>
        new(
            ProgressiveId: td.ProgressiveId,
            Format: td.Format,
            DestinationCode: td.DestinationCode,
            PecDestination: td.PecDestination);

    private static SdiTrackingDto MapSdiTracking(SdiTracking st) =>
        new(
            LastStato: st.LastStato,
            LastMessage: st.LastMessage,
            SdiFileName: st.SdiFileName,
            LastUpdatedAt: st.LastUpdatedAt,
            LastSyncedAtUtc: st.LastSyncedAtUtc);

    /// <summary>
    /// Each Money carries its own currency, so every MoneyDto keeps Amount and Currency together,
    /// apart from the invoice-level Currency field.
    /// </summary>
    private static MoneyDto MapMoney(Money m) => new(m.Amount, m.Currency);
}
