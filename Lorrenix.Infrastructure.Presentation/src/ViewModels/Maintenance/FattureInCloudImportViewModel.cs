/*
 * Lets the user pick a Fatture in Cloud ZIP export with the platform file picker, choose which
 * data categories to import, and send one import command through the sender. Picking a file clears
 * any earlier status and result, and refreshes whether Import can run. Import clears the previous
 * outcome, awaits the sender with the command's cancellation token, and shows either the first
 * error or a one-line summary of counts. IsImporting stays true for the whole import and is reset
 * in a finally block.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Maintenance;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.DataMigration.FattureInCloud;
using Lorrenix.Application.DataMigration.FattureInCloud.Commands;
using Lorrenix.Infrastructure.Invoice.Folder;
using Avalonia.Platform.Storage;
using Synaptrix;

public partial class FattureInCloudImportViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IStorageProviderAccessor _storageAccessor;

    /// <summary>
    /// This is true once a non-blank path is set. Because it is computed, its change notification
    /// is raised by hand in OnZipFilePathChanged.
    /// </summary>
    public bool HasZipSelected => !string.IsNullOrWhiteSpace(ZipFilePath);

    [ObservableProperty]
    private string? _zipFilePath;

    [ObservableProperty]
    private bool _importClienti = true;

    [ObservableProperty]
    private bool _importFornitori = true;

    [ObservableProperty]
    private bool _importProdotti = true;

    [ObservableProperty]
    private bool _importFattureVendita = true;

    [ObservableProperty]
    private bool _isImporting;

    [ObservableProperty]
    private string? _statusMessage;

    [ObservableProperty]
    private bool _isStatusError;

    [ObservableProperty]
    private FattureInCloudImportResult? _result;

    public FattureInCloudImportViewModel(ISender sender, IStorageProviderAccessor storageAccessor)
    {
        _sender = sender;
        _storageAccessor = storageAccessor;
    }

    /// <summary>
    /// This hook is generated for ZipFilePath. HasZipSelected and the Import command's CanImport
    /// both depend on the path, so both are refreshed here.
    /// </summary>
    partial void OnZipFilePathChanged(string? value)
    {
        OnPropertyChanged(nameof(HasZipSelected));
        ImportCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private async Task BrowseZipAsync()
    {
        var provider = _storageAccessor.GetStorageProvider();
        // Without a storage provider the picker cannot open, so the command ends without changing
        // anything.
        if (provider is null) return;

        var files = await provider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleziona l'esportazione di Fatture in Cloud",
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType("Archivio Fatture in Cloud")
                {
                    Patterns = ["*.zip"],
                },
            ],
        });

        // A cancelled picker returns an empty list, and the previous selection and status are
        // kept.
        if (files.Count == 0) return;

        // TryGetLocalPath returns null for a file with no local file-system path, which leaves
        // Import disabled. The status and result of an earlier run are cleared so they are not
        // shown against the new file.
        ZipFilePath = files[0].TryGetLocalPath();
        StatusMessage = null;
        Result = null;
    }

    [RelayCommand(CanExecute = nameof(CanImport))]
    private async Task ImportAsync(CancellationToken ct)
    {
        IsImporting = true;
        StatusMessage = null;
        IsStatusError = false;
        Result = null;

        try
        {
            // ZipFilePath is not null here because CanImport requires HasZipSelected. The four
            // flags choose which categories are imported.
            var cmd = new ImportFromFattureInCloudCommand(
                ZipFilePath!,
                ImportClienti,
                ImportFornitori,
                ImportProdotti,
                ImportFattureVendita);

            var result = await _sender.Send(cmd, ct);

            // Only the first error is shown, and Result stays null so no result details appear.
            if (result.IsError)
            {
                StatusMessage = result.FirstError.Description;
                IsStatusError = true;
                return;
            }

            Result = result.Value;
            StatusMessage = BuildSummary(result.Value);
        }
        finally
        {
            // This runs on success, on the error return and when an exception or cancellation
            // propagates, so the busy flag is always cleared.
            IsImporting = false;
        }
    }

    private bool CanImport() => HasZipSelected && !IsImporting;

    /// <summary>
    /// Builds one sentence from the counts and skips any category whose two counts are both zero.
    /// For example, 3 clients created, 0 updated and 2 warnings give "Clienti: 3 creati, 0
    /// aggiornati — 2 avvertimenti (dati non importati).". All zeros with no warnings give the
    /// nothing-to-import message.
    /// </summary>
    private static string BuildSummary(FattureInCloudImportResult r)
    {
        var lines = new List<string>();

        if (r.ClientiCreati > 0 || r.ClientiAggiornati > 0)
            lines.Add($"Clienti: {r.ClientiCreati} creati, {r.ClientiAggiornati} aggiornati");

        if (r.FornitoriCreati > 0 || r.FornitoriAggiornati > 0)
            lines.Add($"Fornitori: {r.FornitoriCreati} creati, {r.FornitoriAggiornati} aggiornati");

        if (r.ProdottiCreati > 0 || r.ProdottiAggiornati > 0)
            lines.Add($"Prodotti: {r.ProdottiCreati} creati, {r.ProdottiAggiornati} aggiornati");

        if (r.FattureVenditaCreate > 0 || r.FattureVenditaSaltate > 0)
            lines.Add($"Fatture vendita: {r.FattureVenditaCreate} create, {r.FattureVenditaSaltate} saltate");

        if (r.Warnings.Count > 0)
            lines.Add($"{r.Warnings.Count} avvertimenti (dati non importati)");

        return lines.Count == 0
            ? "Nessun dato da importare trovato nel file ZIP."
            : string.Join(" — ", lines) + ".";
    }
}
