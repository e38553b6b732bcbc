/*
 * Drives a company's purchase-invoice screen. It loads the year's invoices through the sender,
 * filtered by year and status, and fetches detail for the selected row. It imports new invoices
 * through the chosen importer and runs status changes that reload the list when they succeed. The
 * constructor starts three loads without awaiting them: the list, the stored import folder, and
 * the saved importer. The folder importer needs a bookmark in the bookmark store, taken from the
 * storage provider's folder picker. The chosen importer key is saved per company in the preference
 * repository.
 */
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Application.PurchaseInvoices.Commands;
using Lorrenix.Application.PurchaseInvoices.Queries;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Invoice.Folder;
using Synaptrix;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;

public partial class PurchaseInvoicesViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// An empty id turns list loading, importing and the saved-importer restore into no-ops, and
    /// stops the importer choice from being saved.
    /// </summary>
    private readonly string _companyId;
    private readonly IFolderBookmarkStore _bookmarkStore;
    private readonly IStorageProviderAccessor _storageAccessor;
    private readonly ICompanyPreferenceRepository _preferenceRepository;

    /// <summary>
    /// Besides the two Is*ImporterSelected notifications, each change runs
    /// OnSelectedImporterChanged, which saves the key.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderImporterSelected))]
    [NotifyPropertyChangedFor(nameof(IsFatturaLorrenixImporterSelected))]
    private ImporterOption _selectedImporter;

    public IReadOnlyList<ImporterOption> AvailableImporters { get; }
    /// <summary>
    /// Display labels only; SelectedStatusKey turns them into the status key sent with the query.
    /// </summary>
    public IReadOnlyList<string> StatusFilters { get; } = ["Tutti", "Bozza", "Registrata", "Pagata", "Scartata"];
    public ObservableCollection<PurchaseInvoiceListItemViewModel> Invoices { get; } = new();

    /// <summary>
    /// These compare keys only, so both are false for any importer with a different key.
    /// </summary>
    public bool IsFolderImporterSelected => SelectedImporter.Key == "Folder";
    public bool IsFatturaLorrenixImporterSelected => SelectedImporter.Key == "FatturaLorrenix";

    /// <summary>
    /// Starts at the current local year; each change, including PreviousYear/NextYear, reloads the
    /// list.
    /// </summary>
    [ObservableProperty] private int _selectedYear = DateTime.Now.Year;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedStatusKey))]
    private string _selectedStatusFilter = "Tutti";
    /// <summary>
    /// The Can* flags follow a one-step progression: Draft can be registered, Registered can be
    /// marked paid, Paid can be marked due.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedInvoice))]
    [NotifyPropertyChangedFor(nameof(CanRegister))]
    [NotifyPropertyChangedFor(nameof(CanMarkAsPaid))]
    [NotifyPropertyChangedFor(nameof(CanMarkAsDue))]
    private PurchaseInvoiceListItemViewModel? _selectedInvoice;
    [ObservableProperty] private PurchaseInvoiceDetailViewModel? _invoiceDetail;
    /// <summary>
    /// IsEmpty is tied to IsLoading so the empty state is hidden while a load is in progress.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEmpty))]
    private bool _isLoading;
    [ObservableProperty] private bool _isImporting;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private string? _statusMessage;
    [ObservableProperty] private string? _importProgressText;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasImportOutcome))]
    private string? _importOutcomeText;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasImportFolder))]
    private string? _importFolderPath;

    /// <summary>
    /// Changes to Invoices.Count raise no property change, so LoadAsync raises IsEmpty itself after
    /// refilling.
    /// </summary>
    public bool IsEmpty => !IsLoading && Invoices.Count == 0;
    public bool HasSelectedInvoice => SelectedInvoice is not null;
    /// <summary>
    /// With no selection the comparison is null against a status, so all three flags are false.
    /// </summary>
    public bool CanRegister => SelectedInvoice?.Status == PurchaseInvoiceStatus.Draft;
    public bool CanMarkAsPaid => SelectedInvoice?.Status == PurchaseInvoiceStatus.Registered;
    public bool CanMarkAsDue => SelectedInvoice?.Status == PurchaseInvoiceStatus.Paid;
    public bool HasImportOutcome => !string.IsNullOrEmpty(ImportOutcomeText);
    public bool HasImportFolder => !string.IsNullOrEmpty(ImportFolderPath);
    /// <summary>
    /// "Tutti" and any unknown label give null. For example, "Pagata" gives "Paid".
    /// </summary>
    public string? SelectedStatusKey => SelectedStatusFilter switch
    {
        "Bozza" => "Draft",
        "Registrata" => "Registered",
        "Pagata" => "Paid",
        "Scartata" => "Discarded",
        _ => null
    };

    public PurchaseInvoicesViewModel(
        ISender sender,
        string companyId,
        IFolderBookmarkStore bookmarkStore,
        IStorageProviderAccessor storageAccessor,
        IEnumerable<IPurchaseInvoiceImporter> importers,
        ICompanyPreferenceRepository preferenceRepository)
    {
        _sender = sender;
        _companyId = companyId;
        _bookmarkStore = bookmarkStore;
        _storageAccessor = storageAccessor;
        _preferenceRepository = preferenceRepository;

        // Keys with no entry in ImporterLabel are shown as the raw key.
        AvailableImporters = importers
            .Select(i => new ImporterOption(i.ImporterKey, ImporterLabel(i.ImporterKey)))
            .ToList();
        // Fallback order: the "FatturaLorrenix" importer, then the first registered one, then a
        // built-in "Folder" option, so SelectedImporter is never null even with no importers.
        _selectedImporter = AvailableImporters.FirstOrDefault(x => x.Key == "FatturaLorrenix")
            ?? AvailableImporters.FirstOrDefault()
            ?? new ImporterOption("Folder", "Cartella XML");
        // None of the three loads is awaited, so they run concurrently. LoadSavedImporterAsync may
        // later replace the default importer chosen above.
        LoadAsync(CancellationToken.None);
        LoadFolderPathAsync();
        LoadSavedImporterAsync();
    }

    private static string ImporterLabel(string key) => key switch
    {
        "Folder" => "Cartella XML",
        "FatturaLorrenix" => "Fattura Lorrenix",
        _ => key
    };

    /// <summary>
    /// The save is fire-and-forget. It also runs when LoadSavedImporterAsync restores a choice,
    /// which writes the same key back.
    /// </summary>
    partial void OnSelectedImporterChanged(ImporterOption value)
    {
        if (!string.IsNullOrEmpty(_companyId))
        {
            _ = _preferenceRepository.SetSelectedPurchaseImporterKeyAsync(_companyId, value.Key);
        }
    }

    /// <summary>
    /// Both handlers clear old messages so an earlier result is not shown against a different year
    /// or filter.
    /// </summary>
    partial void OnSelectedYearChanged(int value) { StatusMessage = null; ImportOutcomeText = null; _ = LoadAsync(CancellationToken.None); }
    partial void OnSelectedStatusFilterChanged(string value) { StatusMessage = null; ImportOutcomeText = null; _ = LoadAsync(CancellationToken.None); }

    partial void OnSelectedInvoiceChanged(PurchaseInvoiceListItemViewModel? value)
    {
        // Cleared first so the previous invoice's detail is not shown while the new one loads. It
        // stays null when the lookup fails.
        InvoiceDetail = null;
        if (value is not null) _ = LoadDetailAsync(value.Id, CancellationToken.None);
    }

    private async Task LoadDetailAsync(string id, CancellationToken ct)
    {
        var result = await _sender.Send(new GetPurchaseInvoiceDetailQuery(id), ct);
        // A failed detail lookup is ignored; no error message is set.
        if (result.IsError) return;
        InvoiceDetail = new PurchaseInvoiceDetailViewModel(result.Value);
    }

    [RelayCommand] private void PreviousYear() => SelectedYear--;
    [RelayCommand] private void NextYear() => SelectedYear++;

    [RelayCommand]
    private async Task LoadAsync(CancellationToken ct)
    {
        if (string.IsNullOrEmpty(_companyId)) return;
        IsLoading = true;
        ErrorMessage = null;
        // For 2024 the range is 2024-01-01 to 2024-12-31, both ends included.
        var dateFrom = new DateOnly(SelectedYear, 1, 1);
        var dateTo = new DateOnly(SelectedYear, 12, 31);
        var result = await _sender.Send(new GetPurchaseInvoicesQuery(_companyId, dateFrom, dateTo, SelectedStatusKey), ct);
        // Reset before the error check. On error the current Invoices are left as they were.
        IsLoading = false;
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        Invoices.Clear();
        foreach (var item in result.Value)
            Invoices.Add(new PurchaseInvoiceListItemViewModel(item));
        OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>
    /// Restores the saved folder for display only. If the bookmark cannot be reopened, the raw
    /// bookmark string is shown instead.
    /// </summary>
    private async Task LoadFolderPathAsync()
    {
        var bookmark = await _bookmarkStore.GetBookmarkAsync();
        if (string.IsNullOrWhiteSpace(bookmark)) return;
        var provider = _storageAccessor.GetStorageProvider();
        if (provider is null) return;
        var folder = await provider.OpenFolderBookmarkAsync(bookmark);
        ImportFolderPath = folder?.Path?.LocalPath ?? bookmark;
    }

    private async Task LoadSavedImporterAsync()
    {
        if (string.IsNullOrEmpty(_companyId)) return;
        var savedKey = await _preferenceRepository.GetSelectedPurchaseImporterKeyAsync(_companyId);
        if (string.IsNullOrEmpty(savedKey)) return;
        // A saved key that matches no registered importer is ignored, and the default selection
        // stays.
        var option = AvailableImporters.FirstOrDefault(x => x.Key == savedKey);
        if (option is not null) SelectedImporter = option;
    }

    [RelayCommand]
    private async Task SelectFolderAsync()
    {
        var provider = _storageAccessor.GetStorageProvider();
        if (provider is null) { ErrorMessage = "Il provider di storage non è disponibile."; return; }

        var options = new FolderPickerOpenOptions
        {
            Title = "Seleziona la cartella delle fatture passive XML",
            AllowMultiple = false,
        };

        var folders = await provider.OpenFolderPickerAsync(options);
        // A cancelled picker returns an empty list, and nothing is changed.
        if (folders.Count == 0) return;

        var folder = folders[0];
        // If the platform gives no bookmark, the folder's local path is stored in its place. If
        // there is neither, the error below is shown.
        var bookmark = await folder.SaveBookmarkAsync();
        if (string.IsNullOrWhiteSpace(bookmark))
            bookmark = folder.Path?.LocalPath;

        if (string.IsNullOrWhiteSpace(bookmark))
        {
            ErrorMessage = "Impossibile salvare il bookmark della cartella selezionata.";
            return;
        }

        await _bookmarkStore.SaveBookmarkAsync(bookmark);
        // The displayed path prefers the local path over the stored bookmark text.
        ImportFolderPath = folder.Path?.LocalPath ?? bookmark;
        StatusMessage = "Cartella configurata. Clicca «Importa» per caricare le fatture.";
    }

    [RelayCommand]
    private async Task ImportAsync(CancellationToken ct)
    {
        if (string.IsNullOrEmpty(_companyId)) return;

        // Before a folder import, a missing bookmark opens the picker. If the user still leaves it
        // unset, the import stops without a message.
        if (IsFolderImporterSelected)
        {
            var bookmark = await _bookmarkStore.GetBookmarkAsync(ct);
            if (string.IsNullOrWhiteSpace(bookmark))
            {
                await SelectFolderAsync();
                bookmark = await _bookmarkStore.GetBookmarkAsync(ct);
                if (string.IsNullOrWhiteSpace(bookmark)) return;
            }
        }

        IsImporting = true;
        ErrorMessage = null;
        ImportOutcomeText = null;
        // Only the "FatturaElettronicaApi" key gets its own progress text; every other key gets
        // the folder text.
        ImportProgressText = SelectedImporter.Key == "FatturaElettronicaApi"
            ? "Recupero fatture da FatturaElettronicaApi..."
            : "Lettura file XML dalla cartella...";

        var result = await _sender.Send(
            new ImportPurchaseInvoicesCommand(_companyId, SelectedImporter.Key), ct);

        // Both are cleared before the error check, so a failed import also removes the progress
        // indicator.
        IsImporting = false;
        ImportProgressText = null;

        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        // Picks singular or plural by count. 1 gives "1 fattura importata da …" and 3 gives "3
        // fatture importate da …". The list is then reloaded.
        ImportOutcomeText = result.Value == 0
            ? "Nessuna nuova fattura trovata."
            : $"{result.Value} fattur{(result.Value == 1 ? "a importata" : "e importate")} da {SelectedImporter.Label}.";
        await LoadAsync(ct);
    }

    [RelayCommand]
    private async Task RegisterAsync(CancellationToken ct)
    {
        // Only a selection is checked here; whether the status allows the change is not.
        if (SelectedInvoice is null) return;
        await RunStatusCommandAsync(new RegisterPurchaseInvoiceCommand(SelectedInvoice.Id), ct);
    }

    [RelayCommand]
    private async Task MarkAsPaidAsync(CancellationToken ct)
    {
        if (SelectedInvoice is null) return;
        await RunStatusCommandAsync(new MarkPurchaseInvoiceAsPaidCommand(SelectedInvoice.Id), ct);
    }

    [RelayCommand]
    private async Task MarkAsDueAsync(CancellationToken ct)
    {
        if (SelectedInvoice is null) return;
        await RunStatusCommandAsync(new MarkPurchaseInvoiceAsDueCommand(SelectedInvoice.Id), ct);
    }

    [RelayCommand]
    private async Task DiscardAsync(CancellationToken ct)
    {
        if (SelectedInvoice is null) return;
        await RunStatusCommandAsync(new DiscardPurchaseInvoiceCommand(SelectedInvoice.Id), ct);
    }

    /// <summary>
    /// Shared by the four status commands and generic over each command's ErrorOr response type. It
    /// clears messages, shows the first error on failure, and on success reloads the list so the
    /// new status appears.
    /// </summary>
    private async Task RunStatusCommandAsync<TResp>(IRequest<ErrorOr<TResp>> command, CancellationToken ct)
    {
        ErrorMessage = null;
        ImportOutcomeText = null;
        var result = await _sender.Send(command, ct);
        if (result.IsError)
            ErrorMessage = result.FirstError.Description;
        else
            await LoadAsync(ct);
    }
}
