/*
 * Writes an invoice's XML text as a file into a destination folder obtained through the Avalonia
 * storage provider. SendAsync resolves the folder first from a saved bookmark and then from an
 * interactive picker, and it stores any newly picked folder's bookmark so later sends can skip the
 * picker. It names the file after the sanitized invoice number. Missing storage, no folder and
 * write exceptions are returned as ErrorOr failures rather than thrown.
 */
using Avalonia.Platform.Storage;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Invoices.Services;
using System.Text;

namespace Lorrenix.Infrastructure.Invoice.Folder;

/// <summary>
/// Invoice sender that writes an FPR12 XML file to a designated folder.
/// The destination folder is chosen from persisted application state first,
/// and then falls back to an interactive folder picker when needed.
/// </summary>
public sealed class FolderInvoiceSender : IInvoiceSender
{
    public const string Key = "Folder";

    private readonly IFolderBookmarkStore _bookmarkStore;
    private readonly IStorageProviderAccessor _storageAccessor;
    private readonly ILogger<FolderInvoiceSender> _logger;

    public string SenderKey => Key;

    public FolderInvoiceSender(IFolderBookmarkStore bookmarkStore, IStorageProviderAccessor storageAccessor, ILogger<FolderInvoiceSender> logger)
    {
        _bookmarkStore = bookmarkStore;
        _storageAccessor = storageAccessor;
        _logger = logger;
    }

    public async Task<ErrorOr<InvoiceSendOutcome>> SendAsync(
        string invoiceId,
        string invoiceNumber,
        string xmlContent,
        string? companyCloudId = null,
        CancellationToken cancellationToken = default)
    {
        var storageProvider = _storageAccessor.GetStorageProvider();
        // With no storage provider there is neither a bookmark to open nor a picker to show, so it
        // fails before touching the bookmark store.
        if (storageProvider is null)
        {
            return Error.Failure(
                "FolderSender.NoStorage",
                "Il provider di storage non è disponibile. Assicurarsi che l'interfaccia utente sia avviata.");
        }

        var folder = await ResolveDestinationFolderAsync(storageProvider, cancellationToken);
        if (folder is null)
        {
            return Error.Failure(
                "FolderSender.NoFolder",
                "Nessuna cartella di destinazione configurata o selezionata. Selezionare una cartella nelle impostazioni prima di inviare la fattura.");
        }

        // Invalid characters become underscores, so an invoice number of "A/7" yields "A_7.xml" on
        // platforms where '/' is invalid; an empty number yields ".xml".
        var fileName = SanitizeFileName(invoiceNumber) + ".xml";

        try
        {
            var file = await folder.CreateFileAsync(fileName);
            if (file is null)
            {
                return Error.Failure("FolderSender.CreateFile", $"Impossibile creare il file '{fileName}' nella cartella di destinazione.");
            }

            await using var stream = await file.OpenWriteAsync();
            // With leaveOpen, disposing the writer flushes it without closing the stream, and the
            // stream's own await-using then disposes it after the writer.
            await using var writer = new StreamWriter(stream, Encoding.UTF8, leaveOpen: true);
            await writer.WriteAsync(xmlContent);
            await writer.FlushAsync(cancellationToken);

            _logger.LogInformation("Fattura {InvoiceId} salvata come {FileName} nella cartella di destinazione.", invoiceId, fileName);

            // The outcome reports ShouldMarkSent as false and leaves ProgressiveId and SenderKey
            // empty, with Format and DestinationCode set to fixed literals.
            return new InvoiceSendOutcome(
                ShouldMarkSent: false,
                ProgressiveId: "",
                Format: "FPR12",
                DestinationCode: "0000000",
                PecDestination: null,
                SenderKey: "");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Errore durante il salvataggio della fattura {InvoiceId}.", invoiceId);
            return Error.Failure("FolderSender.WriteError", $"Errore durante la scrittura del file: {ex.Message}");
        }
    }

    private async Task<IStorageFolder?> ResolveDestinationFolderAsync(
        IStorageProvider storageProvider,
        CancellationToken cancellationToken)
    {
        var bookmark = await _bookmarkStore.GetBookmarkAsync(cancellationToken);
        if (!string.IsNullOrWhiteSpace(bookmark))
        {
            try
            {
                var bookmarkFolder = await storageProvider.OpenFolderBookmarkAsync(bookmark);
                // A bookmark that opens to null without throwing is kept, and control falls
                // through to the picker.
                if (bookmarkFolder is not null)
                {
                    return bookmarkFolder;
                }
            }
            catch (Exception ex)
            {
                // Clearing the bookmark means the picker below runs now, and a new selection will
                // replace it.
                _logger.LogWarning(ex, "Il bookmark salvato non è più valido; verrà rimosso e sarà necessario selezionare nuovamente la cartella.");
                await _bookmarkStore.ClearBookmarkAsync(cancellationToken);
            }
        }

        var folders = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Seleziona la cartella di destinazione per le fatture elettroniche",
            AllowMultiple = false,
        });

        // An empty result means the user dismissed the picker, and SendAsync turns the null into
        // the NoFolder failure.
        if (folders.Count == 0)
        {
            return null;
        }

        var selectedFolder = folders[0];
        var saveBookmark = await selectedFolder.SaveBookmarkAsync();
        // A blank bookmark is not stored, so the picker will appear again on the next send.
        if (!string.IsNullOrWhiteSpace(saveBookmark))
        {
            await _bookmarkStore.SaveBookmarkAsync(saveBookmark, cancellationToken);
        }

        return selectedFolder;
    }

    private static string SanitizeFileName(string invoiceNumber)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return string.Concat(invoiceNumber.Select(c => invalid.Contains(c) ? '_' : c));
    }
}
