/*
 * Tests the folder invoice sender and the purchase-invoice importer on a temporary directory.
 * Services builds one container per call: its bookmark store returns the given path, and its
 * IStorageProviderAccessor hands out DispatchProxy objects that map Avalonia storage calls onto
 * System.IO. The proxies handle only the calls listed in FileSystemItem.Invoke and throw
 * NotSupportedException for any other. Each test instance gets its own directory, which Dispose
 * removes.
 */
using System.Reflection;
using Avalonia.Platform.Storage;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorrenix.Tests.InvoiceXml;

public sealed class FolderInvoiceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test works in its own empty directory.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrenix-folder-").FullName;

    public void Dispose() => Directory.Delete(_dir, recursive: true);

    /// <summary>
    /// A null bookmark makes GetBookmarkAsync report no folder, which the NoFolder test relies on.
    /// </summary>
    private ServiceProvider Services(string? bookmark) =>
        new ServiceCollection()
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddSingleton<IInvoiceXmlService, InvoiceXmlService>()
            .AddSingleton<IStorageProviderAccessor>(new TempStorage())
            .AddFolderInvoiceSender(_ => new Bookmark { Value = bookmark })
            .BuildServiceProvider();

    [Fact]
    public async Task Sender_writes_number_xml_into_the_bookmarked_folder()
    {
        var xml = FatturaXmlTests.Xml(FatturaXmlTests.Fee("12/A"));
        var sender = Services(_dir).GetRequiredService<IInvoiceSender>();

        var result = await sender.SendAsync("inv-1", "12/A", xml);

        Assert.False(result.IsError);
        // The file name is the invoice number with '/' replaced by '_' plus .xml, so "12/A"
        // becomes 12_A.xml, and the content equals the XML passed in.
        Assert.Equal(xml, await File.ReadAllTextAsync(Path.Combine(_dir, "12_A.xml")));
    }

    [Fact]
    public async Task Sender_without_a_folder_fails_with_NoFolder()
    {
        var result = await Services(null).GetRequiredService<IInvoiceSender>().SendAsync("inv-1", "1", "<x/>");

        Assert.Equal("FolderSender.NoFolder", result.FirstError.Code);
    }

    [Fact]
    public async Task Importer_reads_supplier_lines_and_totals_from_the_folder_xml()
    {
        // The only valid invoice file. Its upper-case .XML extension is still picked up.
        await File.WriteAllTextAsync(Path.Combine(_dir, "IT01234567890_00001.XML"), FatturaXmlTests.Xml(FatturaXmlTests.Fee("7/B")));
        // A malformed XML file and a .txt file sit beside it; Assert.Single below shows that
        // neither yields an invoice.
        await File.WriteAllTextAsync(Path.Combine(_dir, "broken.xml"), "<not-a-fattura/>");
        await File.WriteAllTextAsync(Path.Combine(_dir, "note.txt"), "ignored");

        var result = await Services(_dir).GetRequiredService<IPurchaseInvoiceImporter>().FetchPendingAsync(CompanyId.New());

        var invoice = Assert.Single(result.Value);
        Assert.Equal("7/B", invoice.SupplierDocumentNumber);
        Assert.Equal(new DateOnly(2025, 3, 1), invoice.IssueDate);
        Assert.Equal("Mario Rossi", invoice.Supplier.DisplayName);
        Assert.Equal("IT01234567890", invoice.Supplier.VatId);
        Assert.Equal(new[] { "Seduta osteopatica", "Kinesio tape" }, invoice.Lines.Select(l => l.Description));
        // Compares the sum of quantity × unit price over all lines, so the check holds however the
        // amount is split between the two lines.
        Assert.Equal(170.00m, invoice.Lines.Sum(l => l.Quantity * l.UnitPrice));
        // Rates come back per line in file order: 0 for the first line and 22 for the second.
        Assert.Equal(new[] { 0m, 22m }, invoice.Lines.Select(l => l.VatRate));
        Assert.Equal("Folder", invoice.ImportSource);
    }

    /// <summary>
    /// In-memory bookmark store: GetBookmarkAsync returns the value given to Services, and Save and
    /// Clear change what later reads see.
    /// </summary>
    private sealed class Bookmark : IFolderBookmarkStore
    {
        public string? Value { get; set; }
        public Task<string?> GetBookmarkAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);
        public Task SaveBookmarkAsync(string bookmark, CancellationToken cancellationToken = default) { Value = bookmark; return Task.CompletedTask; }
        public Task ClearBookmarkAsync(CancellationToken cancellationToken = default) { Value = null; return Task.CompletedTask; }
    }

    /// <summary>Storage provider over the local file system: a bookmark is a folder path; the picker picks nothing.</summary>
    private sealed class TempStorage : IStorageProviderAccessor
    {
        /// <summary>
        /// The provider is itself a proxy, with an empty path; the code under test uses it only for
        /// OpenFolderBookmarkAsync and OpenFolderPickerAsync.
        /// </summary>
        public IStorageProvider? GetStorageProvider() => Item<IStorageProvider>("");
    }

    /// <summary>
    /// Creates a proxy implementing T whose calls all go to FileSystemItem.Invoke, then sets its
    /// path. The cast goes through object because the proxy's static type is T.
    /// </summary>
    private static T Item<T>(string path) where T : class
    {
        var proxy = DispatchProxy.Create<T, FileSystemItem>();
        ((FileSystemItem)(object)proxy).Path = path;
        return proxy;
    }

    /// <summary>
    /// Answers storage-interface calls by method name alone, so one class serves as provider,
    /// folder and file, and the same name gets the same handling on any of them.
    /// </summary>
    public class FileSystemItem : DispatchProxy
    {
        public string Path { get; set; } = "";

        /// <summary>
        /// A bookmark is a plain folder path, and a path that doesn't exist opens as null. The
        /// picker always returns an empty list. CreateFileAsync only makes a proxy; the file
        /// appears on disk when OpenWriteAsync calls File.Create, which also empties an existing
        /// file. Any member not listed throws NotSupportedException with its name.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "OpenFolderBookmarkAsync" => Task.FromResult(Directory.Exists((string)args![0]!) ? Item<IStorageBookmarkFolder>((string)args[0]!) : null),
            "OpenFolderPickerAsync" => Task.FromResult<IReadOnlyList<IStorageFolder>>([]),
            "CreateFileAsync" => Task.FromResult<IStorageFile?>(Item<IStorageFile>(System.IO.Path.Combine(Path, (string)args![0]!))),
            "GetItemsAsync" => Children(),
            "OpenWriteAsync" => Task.FromResult<Stream>(File.Create(Path)),
            "OpenReadAsync" => Task.FromResult<Stream>(File.OpenRead(Path)),
            "get_Name" => System.IO.Path.GetFileName(Path),
            "Dispose" => null,
            _ => throw new NotSupportedException(method.Name),
        };

        /// <summary>
        /// Yields directories before files, each as a new proxy over its full path; both listings
        /// are read from disk while enumeration runs, not when the method is called.
        /// </summary>
        private async IAsyncEnumerable<IStorageItem> Children()
        {
            foreach (var dir in Directory.GetDirectories(Path)) yield return Item<IStorageFolder>(dir);
            foreach (var file in Directory.GetFiles(Path)) yield return Item<IStorageFile>(file);
            await Task.CompletedTask;
        }
    }
}
