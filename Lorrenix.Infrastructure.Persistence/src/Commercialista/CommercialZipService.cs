/*
 * Builds a monthly ZIP of invoice XML for a company's accountant and stores it under the local
 * application data folder, in one subfolder per currently selected company. GenerateAsync gathers
 * the month's sales invoices that carry XML and, when asked, the given company's purchase
 * invoices, then writes each XML unchanged as its own entry. GetZipPath and ExistsAsync locate the
 * resulting file by year and month.
 */
using System.IO.Compression;
using ErrorOr;
using Lorrenix.Application.Commercialista;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Persistence.Companies;

namespace Lorrenix.Infrastructure.Persistence.Commercialista;

/// <summary>
/// Genera i pacchetti ZIP mensili per il commercialista: fatture attive e passive dell'azienda.
///
/// Struttura dello ZIP (una cartella per azienda):
///   id-azienda/YYYY-MM.zip
///     ciclo-attivo/
///       numero_yyyyMMdd.xml
///     ciclo-passivo/
///       numero-documento-fornitore_yyyyMMdd.xml
///
/// Il documento XML originale viene incluso nello ZIP così com'è.
/// </summary>
internal sealed class CommercialZipService : ICommercialZipService
{
    private static readonly string BaseFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Lorrenix", "commercialista");

    private readonly IInvoiceRepository _invoiceRepository;
    private readonly IPurchaseInvoiceRepository _purchaseInvoiceRepository;
    private readonly ICompanyContextManager _manager;

    public CommercialZipService(
        IInvoiceRepository invoiceRepository,
        IPurchaseInvoiceRepository purchaseInvoiceRepository,
        ICompanyContextManager manager)
    {
        _invoiceRepository = invoiceRepository;
        _purchaseInvoiceRepository = purchaseInvoiceRepository;
        _manager = manager;
    }

    /// <summary>
    /// Example: year 2024, month 3 gives &lt;base&gt;/&lt;current company id&gt;/2024-03.zip, with
    /// the month zero-padded to two digits.
    /// </summary>
    public string GetZipPath(int year, int month)
        => Path.Combine(BaseFolder, _manager.CurrentCompanyId.Value.ToString(), $"{year}-{month:00}.zip");

    public Task<bool> ExistsAsync(int year, int month)
        => Task.FromResult(File.Exists(GetZipPath(year, month)));

    public async Task<ErrorOr<string>> GenerateAsync(
        int year, int month, string companyId, bool includePassiveCycle,
        CancellationToken cancellationToken = default)
    {
        var from = new DateOnly(year, month, 1);
        // Month bounds are inclusive; February 2024 gives 2024-02-01 to 2024-02-29, since
        // DaysInMonth accounts for leap years.
        var to   = new DateOnly(year, month, DateTime.DaysInMonth(year, month));

        // Fatture attive: filtra per anno (repo) poi per mese (in-memory)
        var allInvoices = await _invoiceRepository.GetByYearAsync(year, cancellationToken);
        // Repository errors are returned unchanged and no archive is produced.
        if (allInvoices.IsError) return allInvoices.Errors;

        var activeInvoices = allInvoices.Value
            .Where(i => i.IssueDate >= from && i.IssueDate <= to && i.XmlContent is not null)
            .ToList();

        // Fatture passive: includere o meno il ciclo passivo
        var passiveInvoices = new List<PurchaseInvoice>();
        // Purchase invoices are fetched for the companyId argument, not the current company; if it
        // is not a valid Ulid the passive list stays empty and no error is raised.
        if (includePassiveCycle && Ulid.TryParse(companyId, out var companyUlid))
            passiveInvoices = (await _purchaseInvoiceRepository
                .GetByCompanyAsync(
                    new Domain.Companies.CompanyId(companyUlid),
                    from, to,
                    null, cancellationToken))
                .Where(p => p.OriginalXml is not null)
                .ToList();

        // No file is created or overwritten when neither list has XML to export.
        if (activeInvoices.Count == 0 && passiveInvoices.Count == 0)
            return Error.NotFound(
                "Commercialista.NoInvoices",
                $"Nessuna fattura con XML disponibile per {month:00}/{year}.");

        // The ZIP path depends on the selected company as well as on year and month, so each
        // company keeps its own archive.
        var zipPath = GetZipPath(year, month);
        Directory.CreateDirectory(Path.GetDirectoryName(zipPath)!);

        // FileMode.Create replaces any archive already generated for the month. The ZIP's central
        // directory is written when the archive is disposed, so the file is complete only after
        // this block ends.
        using (var fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
        using (var archive = new ZipArchive(fs, ZipArchiveMode.Create))
        {
            // Ciclo attivo (vendite)
            foreach (var inv in activeInvoices)
            {
                var safeNumber = SanitizeFileName(inv.Number);
                var entryName  = $"ciclo-attivo/{safeNumber}_{inv.IssueDate:yyyyMMdd}.xml";
                var entry      = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                // The entry stream and writer are disposed at the end of each iteration; in Create
                // mode ZipArchive allows only one open entry at a time, so the next CreateEntry
                // needs the previous entry closed.
                await using var stream = entry.Open();
                await using var writer = new StreamWriter(stream);
                await writer.WriteAsync(inv.XmlContent);
            }

            // Ciclo passivo (acquisti)
            var usedPassiveNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pi in passiveInvoices)
            {
                // Usa il numero documento fornitore
                var safeRef    = SanitizeFileName(pi.SupplierDocumentNumber);
                var entryName  = $"ciclo-passivo/{safeRef}_{pi.IssueDate:yyyyMMdd}.xml";
                var suffix     = 2;
                // Names are compared ignoring case; a second purchase invoice with the same
                // supplier number and date becomes ..._2.xml and a third becomes ..._3.xml.
                while (!usedPassiveNames.Add(entryName))
                    entryName = $"ciclo-passivo/{safeRef}_{pi.IssueDate:yyyyMMdd}_{suffix++}.xml";
                var entry      = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                await using var stream = entry.Open();
                await using var writer = new StreamWriter(stream);
                await writer.WriteAsync(pi.OriginalXml);
            }
        }

        return zipPath;
    }

    private static string SanitizeFileName(string name)
    {
        var invalid = Path.GetInvalidFileNameChars();
        // Replaces each character not allowed in a file name with an underscore, e.g. "12/A"
        // becomes "12_A".
        return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
    }
}
