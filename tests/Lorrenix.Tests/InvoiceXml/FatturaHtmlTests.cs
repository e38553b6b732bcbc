/*
 * Checks that FatturaHtmlService turns an invoice XML, built with FatturaXmlTests' helpers, into
 * an HTML page that carries the invoice number, a line description and a fiscal code taken from
 * that XML.
 */
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorrenix.Tests.InvoiceXml;

public class FatturaHtmlTests
{
    [Fact]
    public void Invoice_xml_becomes_html_preview_with_number_and_lines()
    {
        var xml = FatturaXmlTests.Xml(FatturaXmlTests.Fee("12/A"));

        var html = new FatturaHtmlService(NullLogger<FatturaHtmlService>.Instance).TransformToHtml(xml);

        Assert.False(html.IsError, html.IsError ? html.FirstError.Description : null);
        Assert.Contains("<html>", html.Value);
        Assert.Contains("12/A", html.Value);
        Assert.Contains("Seduta osteopatica", html.Value);
        Assert.Contains("RSSMRA80A01H501U", html.Value);
    }
}
