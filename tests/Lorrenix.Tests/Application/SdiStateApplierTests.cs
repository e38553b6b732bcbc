/*
 * Checks SdiStateApplier.Apply, which maps an SDI notice code onto an invoice's status and reports
 * through Changed whether the status moved. Codes that do not apply to the current status, or are
 * blank or unknown, leave the invoice as it was and give no error.
 */
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Tests.Application;

public class SdiStateApplierTests
{
    /// <summary>
    /// Reconstitutes an invoice directly in any status, skipping the normal transitions. It has
    /// transmission data and no lines.
    /// </summary>
    private static Invoice InState(InvoiceStatus status) =>
        Invoice.Reconstitute(InvoiceId.New(), InvoiceType.Fee, status, null,
            CompanyId.New(), "1/2025", new DateOnly(2025, 3, 1), null, "EUR", null, null, null, null, null,
            TransmissionData.Create("00001", TransmissionFormat.FPR12, "0000000").Value, [], []);

    [Fact]
    public void Acceptance_of_a_sent_invoice_passes_through_delivered_to_accepted()
    {
        var invoice = InState(InvoiceStatus.Sent);

        // The code is padded and lower-case, so Apply is expected to trim it and ignore case. From
        // Sent it ends at Accepted.
        var result = SdiStateApplier.Apply(invoice, " acce ");

        Assert.True(result.Value.Changed);
        Assert.Equal(InvoiceStatus.Accepted, invoice.Status);
    }

    /// <summary>
    /// Rows: CONS moves Sent to Delivered and RIFI moves Delivered to Rejected. RIFI on Accepted,
    /// CONS on Delivered, SCAD on Sent and a blank code change nothing.
    /// </summary>
    [Theory]
    [InlineData(InvoiceStatus.Sent, "CONS", InvoiceStatus.Delivered, true)]
    [InlineData(InvoiceStatus.Delivered, "RIFI", InvoiceStatus.Rejected, true)]
    [InlineData(InvoiceStatus.Accepted, "RIFI", InvoiceStatus.Accepted, false)]
    [InlineData(InvoiceStatus.Delivered, "CONS", InvoiceStatus.Delivered, false)]
    [InlineData(InvoiceStatus.Sent, "SCAD", InvoiceStatus.Sent, false)]
    [InlineData(InvoiceStatus.Sent, " ", InvoiceStatus.Sent, false)]
    public void Notices_move_only_from_the_states_they_apply_to(InvoiceStatus from, string code, InvoiceStatus to, bool changed)
    {
        var invoice = InState(from);

        var result = SdiStateApplier.Apply(invoice, code);

        // A code that does not apply is not an error, only an unchanged result.
        Assert.False(result.IsError);
        Assert.Equal(changed, result.Value.Changed);
        Assert.Equal(to, invoice.Status);
    }
}
