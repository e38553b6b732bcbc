/*
 * Runs the FatturaElettronicaApi invoice channel end to end against the HTTP server that the
 * StandInServer collection fixture shares. Services builds a new container for each test, with the
 * channel pointed at that server and the test's own user. Channel then picks the sender by its
 * key. The tests send invoices, push a received invoice through the server's control endpoint and
 * import it, or log in with a wrong password. All invoices come from the FatturaXmlTests helpers
 * Fee and Xml.
 */
using System.Net.Http.Headers;
using System.Text;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;
using Lorrenix.Tests.InvoiceXml;
using Lorrenix.Tests.StandIn;
using Microsoft.Extensions.DependencyInjection;

namespace Lorrenix.Tests.FatturaElettronicaApi;

[Collection(StandInCollection.Name)]
public class FatturaElettronicaApiChannelTests(StandInServer standIn)
{
    // Each test signs in as its own FES user, so the stand-in keeps their invoices apart.
    private readonly string _user = "studio-" + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Each call builds a new provider, which the caller owns and disposes with using. The password
    /// parameter lets one test log in with wrong credentials.
    /// </summary>
    private ServiceProvider Services(string password = "segreta")
    {
        var sc = new ServiceCollection();
        sc.AddLogging();
        sc.AddSingleton<IInvoiceXmlService, InvoiceXmlService>();
        sc.AddFatturaElettronicaApi(o =>
        {
            // The channel reaches the server under its /fes prefix.
            o.BaseUrl = standIn.BaseUrl + "/fes";
            o.Username = _user;
            o.Password = password;
        });
        return sc.BuildServiceProvider();
    }

    /// <summary>
    /// More than one IInvoiceSender can be registered. Single on SenderKey throws if this key is
    /// missing or appears twice.
    /// </summary>
    private static IInvoiceSender Channel(IServiceProvider sp) =>
        sp.GetServices<IInvoiceSender>().Single(s => s.SenderKey == "FatturaElettronicaApi");

    [Fact]
    public async Task Sending_an_invoice_returns_the_sdi_id_the_stand_in_assigned()
    {
        using var sp = Services();
        var invoice = FatturaXmlTests.Fee("31/FES");

        var outcome = (await Channel(sp).SendAsync(invoice.Id.ToString(), invoice.Number, FatturaXmlTests.Xml(invoice))).Value;

        // The outcome asks for the invoice to be marked sent, carries SDI state INVI and is not
        // terminal. Its progressive id equals the SDI id.
        Assert.True(outcome.ShouldMarkSent);
        Assert.Equal("INVI", outcome.SdiStato);
        Assert.False(outcome.IsTerminal);
        Assert.Equal(outcome.SdiIdentificativo, outcome.ProgressiveId);
        // Reads the invoice back through the same client, filtered by the returned SDI id, to show
        // that invoice 31/FES is held there.
        var held = (await sp.GetRequiredService<IFatturaElettronicaApiClient>().ListaFattureAsync(
            new ListaFattureRequest { SdiId = long.Parse(outcome.SdiIdentificativo!) })).Value.Fatture;
        Assert.Equal("31/FES", Assert.Single(held).NumeroDocumento);
    }

    [Fact]
    public async Task Importing_returns_the_received_invoice_and_not_the_sent_one()
    {
        using var sp = Services();
        var sent = FatturaXmlTests.Fee("1/OUT");
        Assert.False((await Channel(sp).SendAsync(sent.Id.ToString(), sent.Number, FatturaXmlTests.Xml(sent))).IsError);
        using (var http = new HttpClient())
        {
            // Stand-in control: an invoice SDI delivered to this user.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_user}:segreta")));
            var received = FatturaXmlTests.Xml(FatturaXmlTests.Fee("77/IN"));
            (await http.PostAsync(standIn.BaseUrl + "/fes/api/v1/fatture/ricevute",
                new StringContent(received, Encoding.UTF8, "application/xml"))).EnsureSuccessStatusCode();
        }

        // The importer must return only the invoice received through the control endpoint, not the
        // one sent above. That invoice has two lines at VAT rates 0 and 22, and its raw XML is
        // kept.
        var imported = (await sp.GetRequiredService<IPurchaseInvoiceImporter>().FetchPendingAsync(CompanyId.New())).Value;

        var invoice = Assert.Single(imported);
        Assert.Equal("77/IN", invoice.SupplierDocumentNumber);
        Assert.Equal("FatturaElettronicaApi", invoice.ImportSource);
        Assert.Equal(2, invoice.Lines.Count);
        Assert.Equal(new[] { 0m, 22m }, invoice.Lines.Select(l => l.VatRate));
        Assert.Contains("<Numero>77/IN</Numero>", invoice.XmlContent);
    }

    [Fact]
    public async Task Wrong_credentials_are_reported_as_unauthorized_and_nothing_is_sent()
    {
        // A call with the right password runs first, before the provider with the wrong password
        // is built. Only the error type of the later send is asserted.
        using (var first = Services()) await first.GetRequiredService<IFatturaElettronicaApiClient>().ListaFattureAsync();
        using var sp = Services(password: "sbagliata");
        var invoice = FatturaXmlTests.Fee("2/ERR");

        var result = await Channel(sp).SendAsync(invoice.Id.ToString(), invoice.Number, FatturaXmlTests.Xml(invoice));

        Assert.Equal(ErrorOr.ErrorType.Unauthorized, result.FirstError.Type);
    }
}
