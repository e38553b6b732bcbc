/*
 * Tests that turn an in-memory invoice into FatturaPA XML and validate it. Fee builds a standard
 * invoice, and its parties, lines and payment can each be left out. Xml runs the invoice through
 * InvoiceXmlGeneratorService, which also stores the result on the invoice. The tests then check
 * codes and amounts, and the errors for a missing section, missing parties or broken text.
 */
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Invoice.Xml.Services;

namespace Lorrenix.Tests.InvoiceXml;

public class FatturaXmlTests
{
    /// <summary>
    /// The defaults give a consistent invoice: 2 × 80 at 0% with nature N2.2 is 160, and 1 × 10 at
    /// 22% is 10 plus 2.20 tax, so the payment of 172.20 covers the total.
    /// </summary>
    internal static Invoice Fee(string number = "12/A", bool withLines = true, bool withParties = true)
    {
        var invoice = Invoice.Create(InvoiceId.New(), InvoiceType.Fee, null, CompanyId.New(), number, new DateOnly(2025, 3, 1)).Value;
        if (withParties)
        {
            invoice.SetParties(
                PartySnapshot.Create("IT", "01234567890", "RSRLWX43Y41X667P", null, "Mario", "Rossi", TaxRegime.FlatRate, "Via Roma", "1", "00100", "Roma", "RM").Value,
                PartySnapshot.Create("IT", null, "BNCLGU85B02F205X", null, "Luigi", "Bianchi", null, "Via Milano 2", null, "20100", "Milano", "MI").Value);
        }
        if (withLines)
        {
            invoice.AddLine(InvoiceLine.Create(1, "Seduta osteopatica", 2, Money.Of(80), 0, "N2.2").Value);
            invoice.AddLine(InvoiceLine.Create(2, "Kinesio tape", 1, Money.Of(10), 22).Value);
            invoice.AddPayment(PaymentInfo.Create(PaymentMethod.BankTransfer, Money.Of(172.20m)).Value);
        }
        return invoice;
    }

    /// <summary>
    /// Value is read without checking the result, so this helper is only used with invoices
    /// expected to generate.
    /// </summary>
    internal static string Xml(Invoice invoice) =>
        new InvoiceXmlGeneratorService(new InvoiceXmlService()).GenerateAndAttach(invoice).Value;

    [Fact]
    public void Invoice_becomes_FatturaPA_xml_that_passes_validation()
    {
        var invoice = Fee();

        var xml = Xml(invoice);

        // Generation attaches to the invoice the same text it returns.
        Assert.Equal(xml, invoice.XmlContent);
        Assert.Contains("<TipoDocumento>TD06</TipoDocumento>", xml);
        Assert.Contains("<RegimeFiscale>RF19</RegimeFiscale>", xml);
        Assert.Contains("<ModalitaPagamento>MP05</ModalitaPagamento>", xml);
        Assert.False(new InvoiceXmlValidationService(new InvoiceXmlService()).Validate(xml).IsError);
    }

    [Fact]
    public void A_quantity_with_three_decimals_is_written_whole_so_price_times_quantity_is_the_line_total()
    {
        var invoice = Fee();
        // The price times the quantity is 30 × 0.333 = 9.99. The quantity must be kept at three
        // decimals, or the line total would no longer equal price times quantity.
        invoice.AddLine(InvoiceLine.Create(3, "Crema", 0.333m, Money.Of(30), 22).Value);

        var xml = Xml(invoice);

        Assert.Contains("<Quantita>0.333</Quantita>", xml);
        Assert.Contains("<PrezzoTotale>9.99</PrezzoTotale>", xml);
    }

    [Fact]
    public void Missing_required_field_fails_validation_with_a_message()
    {
        // Without lines the XML is still generated, but validation refuses it and names the
        // missing DettaglioLinee element.
        var xml = Xml(Fee(withLines: false));

        var result = new InvoiceXmlValidationService(new InvoiceXmlService()).Validate(xml);

        Assert.True(result.IsError);
        Assert.Contains("DettaglioLinee", result.FirstError.Description);
    }

    [Fact]
    public void Invoice_without_parties_is_refused_and_gets_no_xml()
    {
        var invoice = Fee(withParties: false);

        var result = new InvoiceXmlGeneratorService(new InvoiceXmlService()).GenerateAndAttach(invoice);

        Assert.Equal("InvoiceXml.NoSupplier", result.FirstError.Code);
        // A refused generation leaves XmlContent untouched, so here it is still null.
        Assert.Null(invoice.XmlContent);
    }

    [Fact]
    public void Malformed_xml_is_reported_not_thrown()
    {
        var service = new InvoiceXmlService();

        // Truncated text and a foreign root element both come back as errors instead of
        // exceptions.
        Assert.Equal("InvoiceXml.Malformed", service.Validate("<p:FatturaElettronica").FirstError.Code);
        Assert.True(service.Deserialize("<nope/>").IsError);
    }
}
