/*
 * View model for a maintenance screen that exports and imports a company backup as a zip file
 * through the platform's save and open pickers, and shows signed privacy documents and two credit
 * balances. Construction starts a background load that runs the documents query and the credit
 * lookups at the same time, and skips each part whose optional dependency was not supplied. The
 * export and import commands share the IsExporting and IsImporting flags, which disable both
 * commands while either backup operation runs. Both report their outcome through StatusMessage and
 * IsStatusError via ShowSuccess and ShowError, and a successful import also sets RequiresRestart.
 */
using System.Collections.ObjectModel;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lifter.Core.Dialog;
using Lorrenix.Application;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Application.Privacy.Queries.GetAllPrivacySignatureRequests;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Maintenance;

public partial class MaintenanceViewModel : ViewModelBase
{
    private readonly IBackupService _backupService;
    private readonly IStorageProviderAccessor _storageAccessor;
    private readonly IDialogService _dialog;
    private readonly ISender? _sender;
    private readonly IInvoiceCreditsProvider? _invoiceCredits;
    private readonly ISignatureCreditsProvider? _signatureCredits;

    /// <summary>
    /// Each busy flag notifies both commands, so a running export also disables import and a
    /// running import also disables export.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportBackupCommand))]
    [NotifyCanExecuteChangedFor(nameof(ImportBackupCommand))]
    private bool _isExporting;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportBackupCommand))]
    [NotifyCanExecuteChangedFor(nameof(ImportBackupCommand))]
    private bool _isImporting;
    [ObservableProperty] private string? _statusMessage;
    [ObservableProperty] private bool _isStatusError;
    [ObservableProperty] private bool _requiresRestart;
    /// <summary>
    /// The documents load replaces this whole collection instead of adding to it, which raises the
    /// property change that a binding needs.
    /// </summary>
    [ObservableProperty] private ObservableCollection<PrivacySignatureRequestDto> _signedDocuments = [];
    [ObservableProperty] private bool _isLoadingDocuments;
    /// <summary>
    /// These balances stay null when no provider was supplied or until the credit load has
    /// finished.
    /// </summary>
    [ObservableProperty] private int? _invoiceCreditsBalance;
    [ObservableProperty] private int? _signatureCreditsBalance;

    private readonly string? _cloudId;

    public MaintenanceViewModel(
        IBackupService backupService,
        IStorageProviderAccessor storageAccessor,
        IDialogService dialog,
        ISender? sender = null,
        string? cloudId = null,
        IInvoiceCreditsProvider? invoiceCredits = null,
        ISignatureCreditsProvider? signatureCredits = null)
    {
        _backupService = backupService;
        _storageAccessor = storageAccessor;
        _dialog = dialog;
        _sender = sender;
        _cloudId = cloudId;
        _invoiceCredits = invoiceCredits;
        _signatureCredits = signatureCredits;
        // The load task is discarded, so the constructor returns at once and the properties fill
        // in later through change notifications.
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Both loads start before either is awaited, and the combined task completes once both
        // have finished.
        await Task.WhenAll(LoadSignedDocumentsAsync(), LoadCreditsAsync());
    }

    private async Task LoadSignedDocumentsAsync()
    {
        if (_sender is null) return;
        IsLoadingDocuments = true;
        try
        {
            var result = await _sender.Send(new GetAllPrivacySignatureRequestsQuery());
            // On an error result the collection is left as it was, which is the initial empty one
            // on the first load.
            if (!result.IsError)
                SignedDocuments = new ObservableCollection<PrivacySignatureRequestDto>(result.Value);
        }
        finally
        {
            // This runs in finally so the loading indicator is cleared even if Send throws.
            IsLoadingDocuments = false;
        }
    }

    private async Task LoadCreditsAsync()
    {
        // The two balances are fetched one after the other, invoices first, and both use the same
        // cloud id, which may be null.
        if (_invoiceCredits is not null)
            InvoiceCreditsBalance = await _invoiceCredits.GetCreditsAsync(_cloudId);
        if (_signatureCredits is not null)
            SignatureCreditsBalance = await _signatureCredits.GetCreditsAsync(_cloudId);
    }

    [RelayCommand(CanExecute = nameof(CanExport))]
    private async Task ExportBackupAsync(CancellationToken ct)
    {
        var sp = _storageAccessor.GetStorageProvider();
        if (sp is null) return;

        // The local time gives a suggested name of the form lorrenix-backup-yyyyMMdd_HHmmss.zip.
        var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        var file = await sp.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Salva backup",
            SuggestedFileName = $"lorrenix-backup-{timestamp}.zip",
            DefaultExtension = ".zip",
            FileTypeChoices =
            [
                new FilePickerFileType("Backup Lorrenix") { Patterns = ["*.zip"] },
            ],
        });

        // If the picker is cancelled, nothing changes and the previous status message stays.
        if (file is null) return;

        // The busy flag is set only after a file has been chosen, so both commands stay enabled
        // while the picker is open.
        IsExporting = true;
        StatusMessage = null;
        IsStatusError = false;

        try
        {
            // TryGetLocalPath can return null for storage items that have no local file system
            // path, and the backup service needs a path.
            var path = file.TryGetLocalPath();
            if (string.IsNullOrWhiteSpace(path))
            {
                ShowError("Percorso file non valido.");
                return;
            }

            await _backupService.ExportCompanyAsync(path, ct);
            ShowSuccess($"Backup esportato il {DateTime.Now:dd/MM/yyyy} alle {DateTime.Now:HH:mm}.");
        }
        catch (Exception ex)
        {
            ShowError($"Esportazione non riuscita: {ex.Message}");
        }
        finally
        {
            IsExporting = false;
        }
    }

    private bool CanExport() => !IsExporting && !IsImporting;

    [RelayCommand(CanExecute = nameof(CanImport))]
    private async Task ImportBackupAsync(CancellationToken ct)
    {
        var sp = _storageAccessor.GetStorageProvider();
        if (sp is null) return;

        var files = await sp.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleziona backup",
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType("Backup Lorrenix") { Patterns = ["*.zip"] },
            ],
        });
        // The list is empty when the user closes the picker without choosing a file.
        if (files.Count == 0) return;

        var confirm = await _dialog.ShowConfirmAsync(
            "Importa backup",
            "L'importazione sovrascriverà tutti i dati correnti (anagrafiche, fatture, aziende, ecc.).\n\nDopo l'importazione sarà necessario riavviare l'applicazione.\n\nContinuare?");

        // Declining leaves the busy flags and the status untouched.
        if (!confirm.Confirmed) return;

        IsImporting = true;
        StatusMessage = null;
        IsStatusError = false;

        // This block has no catch, so an exception from ImportAsync goes to the command and only
        // the flag reset below runs.
        try
        {
            var path = files[0].TryGetLocalPath();
            if (string.IsNullOrWhiteSpace(path))
            {
                ShowError("Percorso file non valido.");
                return;
            }

            var result = await _backupService.ImportAsync(path, ct);
            if (result.IsError)
            {
                // Only the first error's description is shown, even when the result carries
                // several errors.
                ShowError(result.FirstError.Description);
                return;
            }

            // RequiresRestart is set only after a successful import and is never cleared by this
            // class.
            RequiresRestart = true;
            ShowSuccess("Backup importato. Riavvia l'applicazione per applicare le modifiche.");
        }
        finally
        {
            IsImporting = false;
        }
    }

    /// <summary>
    /// CanImport uses the same condition as CanExport, so the two commands are enabled and disabled
    /// together.
    /// </summary>
    private bool CanImport() => !IsExporting && !IsImporting;

    /// <summary>
    /// The status properties are set only by this pair of helpers and by the reset at the start of
    /// each command.
    /// </summary>
    private void ShowSuccess(string message)
    {
        IsStatusError = false;
        StatusMessage = message;
    }

    private void ShowError(string message)
    {
        IsStatusError = true;
        StatusMessage = message;
    }
}
