/*
 * Checks InvoiceToSpesaMapper.Map, which turns an invoice into a Tessera Sanitaria expense record.
 * The record carries the patient's fiscal code from the customer snapshot, the invoice date as the
 * payment date, and one expense item per invoice line.
 */
using Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.TesseraSanitaria;

namespace Lorrenix.Tests.Application;

public class InvoiceToSpesaMapperTests
{
    /// <summary>
    /// Builds a Fee invoice whose customer snapshot holds the fiscal code the tests read back, then
    /// adds the given lines in order.
    /// </summary>
    private static Invoice Invoice(params InvoiceLine[] lines)
    {
        var patient = PartySnapshot.Create("IT", null, "RSSMRA80A01H501U", null, "Mario", "Rossi", null,
            "Via Roma 1", null, "00100", "Roma", "RM").Value;
        var invoice = Lorrenix.Domain.Invoices.Invoice.Create(InvoiceId.New(), InvoiceType.Fee, null, CompanyId.New(),
            "7/2025", new DateOnly(2025, 5, 2)).Value;
        invoice.SetCustomerSnapshot(patient);
        foreach (var line in lines) invoice.AddLine(line);
        return invoice;
    }

    [Fact]
    public void Each_line_becomes_an_expense_with_its_rate_or_its_nature()
    {
        var invoice = Invoice(
            InvoiceLine.Create(1, "Seduta", 1, Money.Of(100m), 22).Value,
            InvoiceLine.Create(2, "Esente", 1, Money.Of(30m), 0, "N2.2").Value);

        var spesa = InvoiceToSpesaMapper.Map(invoice, "01234567890");

        Assert.Equal("RSSMRA80A01H501U", spesa.CfCittadino);
        Assert.Equal(FlagOperazione.Registrazione, spesa.FlagOperazione);
        Assert.Equal(new DateOnly(2025, 5, 2), spesa.DataPagamento);
        // The 22% line keeps its rate and has no nature. The zero-rate line carries nature "N2.2"
        // and a null rate. Each item therefore carries either a rate or a nature, never both.
        Assert.Collection(spesa.VociSpesa,
            v => { Assert.Equal(100m, v.Importo); Assert.Equal(22m, v.AliquotaIva); Assert.Null(v.NaturaIva); },
            v => { Assert.Equal(30m, v.Importo); Assert.Null(v.AliquotaIva); Assert.Equal("N2.2", v.NaturaIva); });
    }

    [Fact]
    public void An_invoice_without_lines_gives_one_exempt_expense()
    {
        // An invoice with no lines still gives exactly one item: amount 0, nature "N4", type
        // PrestazioneSanitaria.
        var spesa = InvoiceToSpesaMapper.Map(Invoice(), "01234567890");

        var voce = Assert.Single(spesa.VociSpesa);
        Assert.Equal(0m, voce.Importo);
        Assert.Equal("N4", voce.NaturaIva);
        Assert.Equal(TipoSpesaSanitaria.PrestazioneSanitaria, voce.TipoSpesa);
    }
}
