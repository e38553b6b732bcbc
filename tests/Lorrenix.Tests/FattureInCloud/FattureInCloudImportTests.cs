/*
 * Drives the FattureInCloud import command against real on-disk persistence. InitializeAsync
 * registers persistence in a temp directory with one database file per company, plus the importer
 * and its generated Synaptrix handlers. It then switches to a new company and saves that company
 * with supplier data. ExportZip writes an archive of three .xls workbooks built with NPOI. The
 * tests send ImportFromFattureInCloudCommand through ISender and read the results back from the
 * repositories. DisposeAsync releases the provider before it deletes the directory.
 */
using System.IO.Compression;
using Lorrenix.Application.DataMigration.FattureInCloud.Commands;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Port.FattureInCloud;
using Microsoft.Extensions.DependencyInjection;
using NPOI.HSSF.UserModel;
using Synaptrix;

namespace Lorrenix.Tests.FattureInCloud;

public class FattureInCloudImportTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own temp directory and its
    /// own database files.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrenix-fic-").FullName;
    private readonly CompanyId _companyId = CompanyId.New();
    private ServiceProvider _sp = null!;

    public async Task InitializeAsync()
    {
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IAuditService, NullAuditService>()
            .AddSingleton<IConsentService, NullConsentService>();
        // The first argument is the master file path. The factory opens a separate .blite file
        // named after each company id.
        services.AddLorrenixPersistence(Path.Combine(_dir, "master.blite"),
            id => new LorrenixDbContext(Path.Combine(_dir, id.Value + ".blite")));
        services.AddFattureInCloudImporter();
        // Registers the Synaptrix handlers generated for the FattureInCloud port, so the commands
        // sent below can be dispatched.
        Lorrenix.Infrastructure.Port.FattureInCloud.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(services);
        _sp = services.BuildServiceProvider();

        // The company context is switched before anything is saved.
        await _sp.GetRequiredService<ICompanyContextManager>().SwitchToAsync(_companyId);
        var company = Company.Create(_companyId);
        company.UpdateSupplierInfo(SupplierInfo.Create("IT", "01234567890", "01234567890", "Studio Verdi", null, null,
            TaxRegime.Ordinary, "Via Po", "3", "10100", "Torino", "TO", "IT").Value);
        await _sp.GetRequiredService<ICompanyRepository>().SaveAsync(company);
    }

    public async Task DisposeAsync()
    {
        await _sp.DisposeAsync();
        // An IOException during deletion is ignored, so cleanup does not fail the test.
        try { Directory.Delete(_dir, recursive: true); } catch (IOException) { }
    }

    /// <summary>A one-sheet .xls workbook holding the given rows (null leaves a cell empty).</summary>
    private static byte[] Xls(params object?[][] rows)
    {
        var workbook = new HSSFWorkbook();
        var sheet = workbook.CreateSheet("Foglio1");
        var date = workbook.CreateCellStyle();
        // Cells holding a DateTime get this built-in date format, so readers see a date rather
        // than a bare serial number.
        date.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy");
        for (var r = 0; r < rows.Length; r++)
        {
            var row = sheet.CreateRow(r);
            for (var c = 0; c < rows[r].Length; c++)
            {
                // Only string, double and DateTime values create a cell. A null or any other type
                // leaves the cell absent, which is how the rows mark empty columns.
                switch (rows[r][c])
                {
                    case string s: row.CreateCell(c).SetCellValue(s); break;
                    case double d: row.CreateCell(c).SetCellValue(d); break;
                    case DateTime t:
                        var cell = row.CreateCell(c);
                        cell.SetCellValue(t);
                        cell.CellStyle = date;
                        break;
                }
            }
        }
        // Writes the workbook to memory and returns the raw .xls bytes.
        using var ms = new MemoryStream();
        workbook.Write(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Builds a 22-column customer row with the code, name, postal code, address, town, province,
    /// email, VAT number, fiscal code and country at fixed indexes. All other columns stay null.
    /// </summary>
    private static object?[] Cliente(string codice, string? nome, string? partitaIva, string? codiceFiscale)
    {
        var row = new object?[22];
        (row[0], row[2], row[4], row[5], row[7], row[8]) = (codice, nome, 10121.0, "Via Garibaldi 4", "Torino", "TO");
        (row[11], row[12], row[14], row[21]) = ("cliente@example.org", partitaIva, codiceFiscale, "Italia");
        return row;
    }

    private string ExportZip()
    {
        // The three workbooks are customers, products and an economic summary whose sections start
        // with lines beginning with '#'. Customer C3 has no name and no tax ids. The summary holds
        // issued invoice number 3 and one Corrispettivo row.
        var files = new Dictionary<string, byte[]>
        {
            ["lista clienti.xls"] = Xls(
                ["Codice", "Tipo", "Nome", "Referente", "CAP", "Indirizzo", "", "Comune", "Provincia"],
                Cliente("C1", "Mario Rossi", null, "RSSMRA80A01H501U"),
                Cliente("C2", "Alfa Srl", "IT09876543210", "09876543210"),
                Cliente("C3", null, null, null)),
            ["prodotti e servizi.xls"] = Xls(
                ["Codice", "Tipo", "Nome", "Categoria", "Prezzo netto", "", "Aliquota IVA", "Stato"],
                ["P1", "Servizio", "Seduta osteopatica", "Trattamenti", 80.0, null, 22.0, "Attivo"]),
            ["riepilogo economico.xls"] = Xls(
                ["# Fattura emessa"],
                ["N.", "Data", "Cliente", "Codice fiscale", "Partita IVA", "Netto", "IVA"],
                [3.0, new DateTime(2024, 3, 15), "Mario Rossi", "RSSMRA80A01H501U", null, 100.0, 22.0, null, null, 122.0],
                ["Totale"],
                ["# Corrispettivo"],
                [1.0, new DateTime(2024, 3, 16), "Banco", null, null, 10.0, 0.0]),
        };
        // Every entry goes under an export/ folder inside the zip.
        var zip = Path.Combine(_dir, "export.zip");
        using var archive = ZipFile.Open(zip, ZipArchiveMode.Create);
        foreach (var (name, bytes) in files)
        {
            // Each entry stream is disposed before the next one is created, because a ZipArchive
            // in Create mode allows only one open entry at a time.
            using var entry = archive.CreateEntry("export/" + name).Open();
            entry.Write(bytes);
        }
        return zip;
    }

    [Fact]
    public async Task Importing_an_export_creates_its_customers_products_and_invoices_and_warns_of_a_malformed_row()
    {
        var result = await _sp.GetRequiredService<ISender>().Send(
            new ImportFromFattureInCloudCommand(ExportZip(), ImportFattureVendita: true));

        // Two customers, one product and one sales invoice are created. The nameless C3 row is
        // skipped with a warning whose quoted name is empty, and the Corrispettivo row adds no
        // invoice.
        Assert.Equal((2, 1, 1), (result.Value.ClientiCreati, result.Value.ProdottiCreati, result.Value.FattureVenditaCreate));
        var warning = Assert.Single(result.Value.Warnings);
        Assert.StartsWith("Impossibile creare ''", warning);

        var customers = (await _sp.GetRequiredService<ICustomerRepository>().GetAllAsync()).Value;
        // The names are sorted before comparing, so the order the repository returns does not
        // matter.
        Assert.Equal(["Alfa Srl", "Mario Rossi"], customers.Select(c => c.DisplayName).Order());
        var category = Assert.Single(await _sp.GetRequiredService<ICategoryRepository>().GetAllActiveAsync());
        Assert.Equal("Trattamenti", category.Name);
        var product = Assert.Single(await _sp.GetRequiredService<IProductRepository>().GetByCategoryAsync(category.Id));
        // The product's Categoria column became its own active category, and its net price became
        // the default unit price.
        Assert.Equal(("Seduta osteopatica", "P1", 80m), (product.Name, product.InternalCode, product.DefaultUnitPrice!.Amount));
        var invoice = Assert.Single((await _sp.GetRequiredService<IInvoiceRepository>().GetByYearAsync(2024)).Value);
        // The invoice number joins the N. value with the invoice's year, so 3 becomes 3/2024. The
        // taxable amount comes from the Netto column.
        Assert.Equal(("3/2024", "RSSMRA80A01H501U", 100m), (invoice.Number, invoice.Customer!.FiscalCode, invoice.TaxableAmount.Amount));
    }

    [Fact]
    public async Task A_missing_export_file_is_reported_as_not_found()
    {
        var result = await _sp.GetRequiredService<ISender>().Send(
            new ImportFromFattureInCloudCommand(Path.Combine(_dir, "missing.zip")));

        // A path that does not exist fails with the FattureInCloud.ZipNotFound code.
        Assert.Equal("FattureInCloud.ZipNotFound", result.FirstError.Code);
    }
}
