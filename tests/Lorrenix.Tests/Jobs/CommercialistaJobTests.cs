/*
 * Runs the monthly package job end to end on a real store. It records a supplier, a customer and
 * two February sales invoices with generated XML, then imports one purchase invoice through a
 * substituted importer. It then drives the accountant screen to build February's ZIP and reads the
 * ZIP back. The check ends by selecting a second company, whose February status must show no
 * package. The ZIP's folder is deleted in a finally block whatever the outcome.
 */
using System.IO.Compression;
using ErrorOr;
using Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Application.PurchaseInvoices.Commands;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Commercialista;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Jobs;

public sealed class CommercialistaJobTests : IDisposable
{
    /// <summary>
    /// The container gets this same substitute instance, so setting it up inside the test changes
    /// what the import command sees.
    /// </summary>
    private readonly IPurchaseInvoiceImporter _importer = Substitute.For<IPurchaseInvoiceImporter>();
    private readonly PersistenceHost _host;

    public CommercialistaJobTests() => _host = new PersistenceHost
    {
        Register = sc =>
        {
            sc.AddSingleton<IInvoiceXmlService, InvoiceXmlService>();
            sc.AddTransient<IInvoiceXmlGeneratorService, InvoiceXmlGeneratorService>();
            sc.AddSingleton(_importer);
            sc.AddSingleton<PurchaseInvoiceImportOptions>();
        }
    };

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// On error the test fails with the first error's description, so a broken step shows why it
    /// broke.
    /// </summary>
    private static async Task<T> Ok<T>(ValueTask<ErrorOr<T>> sent)
    {
        var result = await sent;
        Assert.False(result.IsError, result.IsError ? result.FirstError.Description : null);
        return result.Value;
    }

    [Fact]
    public async Task The_monthly_zip_holds_the_sales_and_purchase_invoice_xml_of_that_month()
    {
        // Using last year keeps every date in the past. The test relies on one PreviousYearCommand
        // bringing the screen to this year.
        var year = DateTime.Today.Year - 1;
        await using var sp = await _host.OpenAsync(enable: LorrenixModule.PassiveInvoiceCycle);
        var sender = sp.GetRequiredService<ISender>();
        var companyId = _host.CompanyId.ToString();

        await Ok(sender.Send(new SaveSupplierInfoCommand(companyId, "IT", "01234567897", "01234567897", "Studio Bianchi",
            "", "", "Ordinary", "Via Roma", "1", "20121", "Milano", "MI", "IT")));
        var customer = await Ok(sender.Send(new CreatePersonCustomerCommand("Anna", "Verdi", FiscalCode: "VRDNNA85C41H501Q")));
        await Ok(sender.Send(new AddAddressCommand(customer.Id, AddressType.Residence, "Via Po", "2", "Roma", "RM", "00198")));
        foreach (var day in new[] { 10, 20 })
        {
            // A number such as 10/2024 dated 2024-02-10 must become the entry
            // ciclo-attivo/10_2024_20240210.xml, with the slash turned into an underscore.
            var invoice = await Ok(sender.Send(new CreateInvoiceCommand(companyId, customer.Id, "Invoice", $"{day}/{year}", new DateOnly(year, 2, day))));
            await Ok(sender.Send(new AddInvoiceLineCommand(invoice.Id, 1, "Seduta", 1, 60m, 22m)));
            await Ok(sender.Send(new GenerateInvoiceXmlCommand(invoice.Id)));
        }
        var supplier = PartySnapshot.Create("IT", "09876543210", null, "Forniture Srl", null, null, null, "Via Dante", "3", "20100", "Milano", "MI").Value;
        // The key matches the one passed to ImportPurchaseInvoicesCommand. The raw XML of the
        // single returned DTO is what the ZIP entry must hold unchanged.
        _importer.ImporterKey.Returns("Test");
        _importer.FetchPendingAsync(default!, default).ReturnsForAnyArgs(new List<PurchaseInvoiceDto>
        {
            new("A/7", new DateOnly(year, 2, 5), null, "EUR", "<FatturaElettronica/>", "Test", supplier,
                [new(1, "Carta", 1, "pz", 10m, "EUR", 22m, "", null)]),
        });
        Assert.Equal(1, await Ok(sender.Send(new ImportPurchaseInvoicesCommand(companyId, "Test"))));

        var screen = new CommercialViewModel(sender, sp.GetRequiredService<IModuleRegistry>(), companyId);
        // Polls every 10 ms for at most 2000 rounds, about 20 seconds, until loading ends and all
        // twelve month cards exist.
        for (var i = 0; i < 2000 && (screen.IsLoading || screen.MonthlyCards.Count < 12); i++) await Task.Delay(10);
        await screen.PreviousYearCommand.ExecuteAsync(null);
        // The test takes the card at index 1 as February.
        var february = screen.MonthlyCards[1];
        // The ZIP goes to the user's data folder (~/.local/share/Lorrenix/commercialista/<company>): removed even when the test fails.
        try
        {
            await february.GenerateZipCommand.ExecuteAsync(null);

            Assert.True(february.HasZip);
            using var zip = ZipFile.OpenRead(february.ZipPath!);
            // Entries are sorted before comparing, so the order in which the job writes them does
            // not matter.
            Assert.Equal(
                [$"ciclo-attivo/10_{year}_{year}0210.xml", $"ciclo-attivo/20_{year}_{year}0220.xml", $"ciclo-passivo/A_7_{year}0205.xml"],
                zip.Entries.Select(e => e.FullName).Order());
            using var reader = new StreamReader(zip.GetEntry($"ciclo-passivo/A_7_{year}0205.xml")!.Open());
            Assert.Equal("<FatturaElettronica/>", reader.ReadToEnd());

            // Another company has generated no package for that month.
            var second = CompanyId.New();
            await sp.GetRequiredService<ICompanyRepository>().SaveAsync(Company.Create(second));
            await Ok(sender.Send(new SetSelectedCompanyCommand(second.ToString())));
            // Index 1 of the status list is February, and the status is read for the newly
            // selected company.
            Assert.False((await Ok(sender.Send(new GetMonthlyZipsStatusQuery(year))))[1].IsGenerated);
        }
        finally { if (february.ZipPath is { } path) Directory.Delete(Path.GetDirectoryName(path)!, true); }
    }
}
