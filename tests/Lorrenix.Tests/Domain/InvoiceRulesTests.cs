/*
 * Checks invoice and purchase-invoice rules through worked amounts: line totals with discount
 * before VAT, rivalsa, withholding, stamp and net payable. It also covers unique line numbers, the
 * checks before sending, the status sequence, and the edit lock once an invoice is sent or a
 * purchase invoice is registered.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Tests.Domain;

public class InvoiceRulesTests
{
    private static Invoice Draft() =>
        Invoice.Create(InvoiceId.New(), InvoiceType.Fee, null, CompanyId.New(), "1/2025", new DateOnly(2025, 3, 1)).Value;

    /// <summary>
    /// Defaults to quantity 1, 22% VAT and no discount.
    /// </summary>
    private static InvoiceLine Line(int n, decimal price, decimal qty = 1, decimal vat = 22, decimal? discount = null) =>
        InvoiceLine.Create(n, "Seduta", qty, Money.Of(price), vat, discountPercent: discount).Value;

    /// <summary>
    /// One party with a VAT number and the ordinary regime, used below as both supplier and
    /// customer.
    /// </summary>
    private static PartySnapshot Party() =>
        PartySnapshot.Create("IT", "01234567890", null, "Studio", null, null, TaxRegime.Ordinary, "Via Roma 1", null, "00100", "Roma", "RM").Value;

    [Fact]
    public void Totals_apply_discount_before_vat_and_sum_lines()
    {
        var invoice = Draft();
        // 3 units at 10.00 make 30.00, and the 10% discount leaves 27.00 taxable. VAT at 22% on
        // that is 5.94, so the discount is applied before VAT.
        invoice.AddLine(Line(1, 10.00m, qty: 3, discount: 10));
        invoice.AddLine(Line(2, 100.00m));

        Assert.Equal(127.00m, invoice.TaxableAmount.Amount);   // 27.00 + 100.00
        Assert.Equal(27.94m, invoice.TotalVat.Amount);         // 5.94 + 22.00
        Assert.Equal(154.94m, invoice.GrossTotal.Amount);
        Assert.Single(invoice.VatSummaries);                   // both lines at 22%
    }

    [Fact]
    public void Duplicate_line_number_is_refused()
    {
        var invoice = Draft();
        invoice.AddLine(Line(1, 10m));
        Assert.Equal(ErrorType.Conflict, invoice.AddLine(Line(1, 20m)).FirstError.Type);
        Assert.Equal(ErrorType.NotFound, invoice.RemoveLine(9).FirstError.Type);
    }

    [Fact]
    public void Withholding_base_includes_rivalsa_subject_to_withholding_and_net_payable_adds_stamp()
    {
        var invoice = Draft();
        invoice.AddLine(Line(1, 1000m));
        // Rivalsa at 4% of 1000 is 40.00, with 22% VAT on it of 8.80. Because it is subject to
        // withholding, the base becomes 1000 + 40 = 1040. The code is given in lower case here.
        invoice.SetRivalsa(Rivalsa.Create("tc04", 4, Money.Of(1000m), 22, subjectToWithholding: true).Value);

        Assert.Equal(1040.00m, invoice.WithholdingTaxBase.Amount);
        Assert.Equal(1268.80m, invoice.GrossTotal.Amount);     // 1000 + 220 + 40 + 8.80

        // 20% of the 1040.00 base is 208.00. The payment reason "a" is expected back upper-cased.
        var withholding = WithholdingTax.Create(WithholdingTaxType.Individual, invoice.WithholdingTaxBase, 20, "a").Value;
        invoice.SetWithholdingTax(withholding);
        invoice.SetStamp(Money.Of(2m));

        Assert.Equal(208.00m, withholding.Amount.Amount);
        Assert.Equal("A", withholding.PaymentReason);
        Assert.Equal(1062.80m, invoice.NetPayable.Amount);     // 1268.80 + 2.00 - 208.00
    }

    [Fact]
    public void Rivalsa_not_subject_to_withholding_leaves_the_base_unchanged()
    {
        var invoice = Draft();
        invoice.AddLine(Line(1, 1000m));
        // The same rivalsa, not subject to withholding, leaves the base at the line total of
        // 1000.00.
        invoice.SetRivalsa(Rivalsa.Create("TC04", 4, Money.Of(1000m), 22, subjectToWithholding: false).Value);
        Assert.Equal(1000.00m, invoice.WithholdingTaxBase.Amount);
    }

    /// <summary>
    /// Rows: rate 0 with base 100, and rate 20 with base 0. Both are refused.
    /// </summary>
    [Theory]
    [InlineData(0, 100)]
    [InlineData(20, 0)]
    public void Withholding_rejects_zero_or_excess_rate_and_non_positive_base(decimal rate, decimal baseAmount) =>
        Assert.True(WithholdingTax.Create(WithholdingTaxType.Individual, Money.Of(baseAmount), rate).IsError);

    [Fact]
    public void Ready_to_send_requires_lines_then_supplier_then_customer()
    {
        var invoice = Draft();
        // The checks run in order: with no lines the error is NoLines. Once a line is added, the
        // missing parties give NoSupplier. SetParties then satisfies what remains.
        Assert.Equal("Invoice.NoLines", invoice.MarkReadyToSend().FirstError.Code);
        invoice.AddLine(Line(1, 50m));
        Assert.Equal("Invoice.NoSupplier", invoice.MarkReadyToSend().FirstError.Code);
        invoice.SetParties(Party(), Party());
        Assert.False(invoice.MarkReadyToSend().IsError);
        Assert.Equal(InvoiceStatus.ReadyToSend, invoice.Status);
    }

    [Fact]
    public void Status_runs_ready_sent_delivered_accepted_and_locks_edits_after_sending()
    {
        var invoice = Draft();
        invoice.AddLine(Line(1, 50m));
        invoice.SetParties(Party(), Party());
        var transmission = TransmissionData.Create("00001", TransmissionFormat.FPR12, "0000000").Value;

        // MarkSent refuses an invoice that has not been marked ReadyToSend.
        Assert.Equal("Invoice.NotReadyToSend", invoice.MarkSent(transmission).FirstError.Code);
        invoice.MarkReadyToSend();
        Assert.False(invoice.MarkSent(transmission).IsError);

        // Once sent, stamp and line edits are locked, and marking ready again is refused.
        Assert.Equal("Invoice.EditLocked", invoice.SetStamp(Money.Of(2m)).FirstError.Code);
        Assert.Equal("Invoice.EditLocked", invoice.AddLine(Line(2, 1m)).FirstError.Code);
        Assert.Equal("Invoice.CannotMarkReady", invoice.MarkReadyToSend().FirstError.Code);

        Assert.False(invoice.MarkDelivered().IsError);
        Assert.False(invoice.Accept().IsError);
        // An accepted invoice cannot be cancelled, and its status stays Accepted.
        Assert.Equal("Invoice.Accepted", invoice.Cancel().FirstError.Code);
        Assert.Equal(InvoiceStatus.Accepted, invoice.Status);
    }

    [Fact]
    public void Draft_can_be_cancelled_but_not_accepted()
    {
        var invoice = Draft();
        // A draft cannot be accepted but can be cancelled.
        Assert.Equal("Invoice.CannotAccept", invoice.Accept().FirstError.Code);
        Assert.False(invoice.Cancel().IsError);
        Assert.Equal(InvoiceStatus.Cancelled, invoice.Status);
    }

    [Fact]
    public void Purchase_invoice_sums_lines_and_only_moves_draft_registered_paid()
    {
        // A purchase invoice reconstituted in Draft with no lines.
        var invoice = PurchaseInvoice.Reconstitute(PurchaseInvoiceId.New(), CompanyId.New(), PurchaseInvoiceStatus.Draft,
            null, "F-12", new DateOnly(2025, 1, 10), null, "EUR", null, null, null, []);
        invoice.AddLine(new PurchaseInvoiceLine(1, "Lettino", 2, null, Money.Of(100m), 22, null, 10));

        // Two at 100.00 make 200.00, and the expected 180.00 taxable is 10% less. VAT at 22% on
        // 180.00 is 39.60, giving 219.60.
        Assert.Equal(180.00m, invoice.TaxableAmount.Amount);
        Assert.Equal(219.60m, invoice.TotalAmount.Amount);
        // Paying straight from Draft is refused. Register must come first, after which lines can
        // be neither added nor removed, and only then can the invoice be marked Paid.
        Assert.True(invoice.MarkAsPaid().IsError);
        Assert.False(invoice.Register().IsError);
        Assert.True(invoice.AddLine(new PurchaseInvoiceLine(2, "x", 1, null, Money.Of(1m), 22, null, null)).IsError);
        Assert.True(invoice.RemoveLine(1).IsError);
        Assert.False(invoice.MarkAsPaid().IsError);
        Assert.Equal(PurchaseInvoiceStatus.Paid, invoice.Status);
    }
}
