using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lifter.Core.Dialog;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;
using Lorrenix.Application.PatientFiles.Queries.GetPatientFile;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using Synaptrix;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using Lorrenix.Application.Privacy;
using Lorrenix.Infrastructure.Invoice.Folder;
using System.Collections.ObjectModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public partial class PatientFilesViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IStorageProviderAccessor _storageAccessor;
    private readonly IDialogService _dialog;
    private readonly IMunicipalityLookup _municipalityLookup;
    private readonly string? _cloudCompanyId;
    private readonly ISignatureCreditsProvider? _creditsProvider;
    private readonly IPrivacyPolicyPdfGenerator? _pdfGenerator;
    /// <summary>
    /// Null until the preload sets it, and it stays null when no credits provider was given. It is
    /// true only for a credit count above zero, and it is handed to the consent form as
    /// knownHasCredits.
    /// </summary>
    private bool? _cachedHasCredits;
    private int _filesLoadVersion;
    private int _consentLoadVersion;
    private int _detailLoadVersion;

    // ── Customer list ────────────────────────────────────────────────────────
    public ObservableCollection<CustomerDto> Customers { get; } = new();

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private string _searchText = string.Empty;

    /// <summary>The entry picked in the indexed list: either a patient or a letter header.</summary>
    [ObservableProperty] private object? _selectedPatientEntry;

    /// <summary>
    /// The indexed list is computed on every read with no cached copy, so raising its change
    /// notification is enough to make the view apply the new filter.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        OnPropertyChanged(nameof(IndexedFilteredPersonCustomers));
    }

    /// <summary>
    /// Person customers matching the search text, ordered by name, with a letter header
    /// inserted before each new initial.
    /// </summary>
    public IEnumerable<object> IndexedFilteredPersonCustomers
    {
        // Rebuilt from Customers on each get. A blank search keeps every person. For example,
        // "Anna", "andrea" and "Bruno" give: header A, andrea, Anna, header B, Bruno.
        get
        {
            var items = new List<object>();
            char? lastHeader = null;

            foreach (var entry in Customers
                .Where(c => c.Type == CustomerType.Person)
                .Where(c => string.IsNullOrWhiteSpace(SearchText)
                    || (c.DisplayName is not null && c.DisplayName.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)))
                .OrderBy(c => c.DisplayName, StringComparer.CurrentCultureIgnoreCase))
            {
                // Null or empty names fall under '#'. Such names sort first, so '#' leads the
                // list.
                char firstChar = string.IsNullOrEmpty(entry.DisplayName) ? '#' : char.ToUpper(entry.DisplayName[0]);
                // A header is added per run of equal initials, so each initial gets a single
                // header only because the sort places those names next to each other.
                if (firstChar != lastHeader)
                {
                    items.Add(new PatientIndexHeader(firstChar));
                    lastHeader = firstChar;
                }

                items.Add(entry);
            }

            return items;
        }
    }

    public PatientFilesViewModel(
        ISender sender,
        IStorageProviderAccessor storageAccessor,
        IDialogService dialog,
        IMunicipalityLookup municipalityLookup,
        string? cloudCompanyId = null,
        ISignatureCreditsProvider? creditsProvider = null,
        IPrivacyPolicyPdfGenerator? pdfGenerator = null)
    {
        _sender = sender;
        _storageAccessor = storageAccessor;
        _dialog = dialog;
        _municipalityLookup = municipalityLookup;
        _cloudCompanyId = cloudCompanyId;
        _creditsProvider = creditsProvider;
        _pdfGenerator = pdfGenerator;

        // The task is discarded. LoadCustomersAsync catches its own exceptions and reports them
        // through ErrorMessage.
        _ = LoadCustomersAsync();
    }

    /// <summary>
    /// Also called after a patient is created. If the query fails, the previous Customers are kept
    /// and the credits preload is skipped.
    /// </summary>
    private async Task LoadCustomersAsync()
    {
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var result = await _sender.Send(new GetAllCustomersQuery());

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            Customers.Clear();
            foreach (var c in result.Value)
                Customers.Add(c);

            // Raised once after the loop rather than once per added item.
            OnPropertyChanged(nameof(IndexedFilteredPersonCustomers));

            // Preload the signature credits into a cached flag so the consent form can gate
            // without querying again. When no cloud company id was given, it is resolved
            // once through GetCompanyQuery.
            if (_creditsProvider is not null)
            {
                var effectiveCloudId = _cloudCompanyId;
                if (effectiveCloudId is null)
                {
                    var companyResult = await _sender.Send(new Lorrenix.Application.Companies.Queries.GetCompanyQuery());
                    // If the company lookup fails, the id stays null and GetCreditsAsync is still
                    // called with null.
                    if (!companyResult.IsError) effectiveCloudId = companyResult.Value.CloudId;
                }
                var credits = await _creditsProvider.GetCreditsAsync(effectiveCloudId);
                // A throw from the credits provider lands in the catch and sets ErrorMessage, even
                // though the customers have already loaded.
                _cachedHasCredits = credits is int n && n > 0;
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    // ── Customer selection → file loading ────────────────────────────────────
    // Whenever SelectedCustomer changes, the file list, consent status and detail
    // panel are reloaded through the OnSelectedCustomerChanged hook.

    public ObservableCollection<PatientFileListItemViewModel> PatientFiles { get; } = new();

    [ObservableProperty] private CustomerDto? _selectedCustomer;
    [ObservableProperty] private PatientFileListItemViewModel? _selectedFile;
    [ObservableProperty] private PatientFileDetailViewModel? _currentDetail;
    [ObservableProperty] private CustomerDetailViewModel? _patientDetail;

    /// <summary>Inline form for creating a brand-new patient, shown in place of the detail card.</summary>
    [ObservableProperty] private CreateCustomerFormViewModel? _createPatientForm;
    [ObservableProperty] private bool _isCreatingPatient;
    [RelayCommand]
    private void OpenConsentForm()
    {
        if (SelectedCustomer is null) return;
        // Clear detail so the form panel is visible.
        CurrentDetail = null;
        // knownHasCredits can be null here, either before the preload finishes or when there is no
        // credits provider.
        ConsentForm = new CollectConsentViewModel(
            _sender,
            SelectedCustomer,
            onCompleted: OnConsentCollected,
            onCancel: () => ConsentForm = null,
            cloudCompanyId: _cloudCompanyId,
            creditsProvider: _creditsProvider,
            storageAccessor: _storageAccessor,
            pdfGenerator: _pdfGenerator,
            hasCredits: _cachedHasCredits);
    }

    /// <summary>
    /// Updates the gate from the record just collected, without querying the history again.
    /// Clinical consent counts only when a ClinicalData decision is granted.
    /// </summary>
    private void OnConsentCollected(ConsentRecordDto record)
    {
        ConsentForm = null;
        var hasClinic = record.Decisions.Any(d => d.Category == Lorrenix.Domain.Privacy.ConsentTreatmentCategory.ClinicalFile && d.Granted);
        HasClinicalConsent = hasClinic;
        ConsentCollectedAt = record.CollectedAt;
        ConsentStatusLabel = hasClinic
            ? $"Consenso clinico OK ({record.CollectedAt.LocalDateTime:dd/MM/yyyy})"
            : "Consenso registrato ma senza autorizzazione al trattamento clinico.";
    }

    /// <summary>True when a patient is selected and not in the new-patient flow.</summary>
    public bool ShowFileManagement => SelectedCustomer is not null && !IsCreatingPatient;

    // ── Clinical consent gate (interactive in-card, required before opening a file) ──
    [ObservableProperty] private bool _hasClinicalConsent;
    [ObservableProperty] private DateTimeOffset? _consentCollectedAt;
    [ObservableProperty] private string? _consentStatusLabel;
    [ObservableProperty] private CollectConsentViewModel? _consentForm;
    [ObservableProperty] private string? _openFileErrorMessage;

    /// <summary>True when a patient is selected and no consent form is open.</summary>
    public bool CanOpenFile => SelectedCustomer is not null && ConsentForm is null;

    /// <summary>Inline warning shown in the card when the gate is blocking.</summary>
    public bool ShowConsentWarning => SelectedCustomer is not null && !HasClinicalConsent && ConsentForm is null;

    /// <summary>Professional profiles offered when opening a file.</summary>
    public IReadOnlyList<ProfessionalProfile> AvailableProfiles { get; } = Enum.GetValues<ProfessionalProfile>();

    [ObservableProperty]
    private ProfessionalProfile _selectedProfile = ProfessionalProfile.Psicologo;

    /// <summary>True when a file detail panel is open. Used to collapse the patient column.</summary>
    public bool IsFileOpen => CurrentDetail is not null;

    /// <summary>True when the patient column should be visible (hidden while a file detail is open).</summary>
    public bool ShowPatientColumn => !IsFileOpen && (SelectedCustomer is not null || IsCreatingPatient);

    /// <summary>True when the patient detail anagrafica form should be shown.</summary>
    public bool ShowPatientDetail => PatientDetail is not null && !IsCreatingPatient;


    private async Task LoadFilesAsync(CustomerDto? customer)
    {
        // These resets run synchronously before the first await, even for a null customer. Any
        // caller that wants to keep an open detail has to restore it afterwards.
        var version = ++_filesLoadVersion;
        PatientFiles.Clear();
        SelectedFile = null;
        CurrentDetail = null;

        if (customer is null) return;

        try
        {
            var result = await _sender.Send(new ListPatientFilesForCustomerQuery(customer.Id));
            if (version != _filesLoadVersion) return;
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

            foreach (var f in result.Value)
                PatientFiles.Add(new PatientFileListItemViewModel(f));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    /// <summary>
    /// Clears the previously loaded consent state and refreshes it for the given customer.
    /// Uses the latest consent record from history — the current grant status.
    /// </summary>
    private async Task LoadConsentStatusAsync(CustomerDto? customer)
    {
        // The gate is closed while the history loads. The query error and exception paths leave it
        // closed.
        var version = ++_consentLoadVersion;
        HasClinicalConsent = false;
        ConsentCollectedAt = null;
        ConsentStatusLabel = null;
        OnPropertyChanged(nameof(CanOpenFile));
        OnPropertyChanged(nameof(ShowConsentWarning));

        if (customer is null) return;

        try
        {
            var result = await _sender.Send(new GetConsentHistoryQuery(customer.Id));
            if (version != _consentLoadVersion) return;
            if (result.IsError)
            {
                ConsentStatusLabel = "Stato consenso non disponibile";
                return;
            }

            // An empty history gives null, which means no consent. Only the newest record counts,
            // so a later record without a clinical grant overrides an earlier grant.
            var latest = result.Value
                .OrderByDescending(r => r.CollectedAt)
                .FirstOrDefault();

            var granted = latest is not null && latest.Decisions.Any(
                d => d.Category == Lorrenix.Domain.Privacy.ConsentTreatmentCategory.ClinicalFile && d.Granted);

            HasClinicalConsent = granted;
            ConsentCollectedAt = latest?.CollectedAt;
            ConsentStatusLabel = granted
                ? $"Consenso clinico OK ({latest!.CollectedAt.LocalDateTime:dd/MM/yyyy})"
                : "Consenso clinico mancante: necessario per aprire una cartella.";
            OnPropertyChanged(nameof(CanOpenFile));
            OnPropertyChanged(nameof(ShowConsentWarning));
        }
        catch (Exception ex)
        {
            if (version != _consentLoadVersion) return;
            ConsentStatusLabel = $"Errore lettura consenso: {ex.Message}";
        }
    }

    [RelayCommand]
    private async Task OpenFileAsync()
    {
        if (SelectedCustomer is null) return;

        IsLoading = true;
        ErrorMessage = null;
        OpenFileErrorMessage = null;

        try
        {
            var baseResult = await _sender.Send(new OpenPatientFileCommand(SelectedCustomer.Id, SelectedProfile));
            // A failure to open goes to the card's OpenFileErrorMessage. Exceptions still go to
            // ErrorMessage.
            if (baseResult.IsError) { OpenFileErrorMessage = baseResult.FirstError.Description; return; }

            // Failing to load the body chart views does not block opening the file; the detail
            // gets an empty view list.
            var viewsResult = await _sender.Send(new GetAllBodyChartCustomViewsQuery());
            var views = viewsResult.IsError
                ? new List<BodyChartViewDef>()
                : viewsResult.Value.Select(dto => new BodyChartViewDef(
                    dto.Id,
                    dto.Name,
                    Lorrenix.Infrastructure.Presentation.Services.BodyChartViewsStorage.GetFullImagePath(dto.ImageFileName))).ToList();

            CurrentDetail = new PatientFileDetailViewModel(_sender, _storageAccessor, baseResult.Value, SelectedCustomer.DisplayName ?? "(senza nome)", views);
            var openedDetail = CurrentDetail;
            // Reloaded so the newly opened file shows up in the list.
            await LoadFilesAsync(SelectedCustomer);
            // Reloading the file list resets the detail panel; restore the file just opened.
            CurrentDetail = openedDetail;
            // Null when the reload failed or the file id is not in the list.
            SelectedFile = PatientFiles.FirstOrDefault(f => f.Id == baseResult.Value.Id);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task OpenSelectedFileAsync()
    {
        if (SelectedCustomer is null || SelectedFile is null) return;

        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var baseResult = await _sender.Send(new GetPatientFileByIdQuery(SelectedCustomer.Id, SelectedFile.Id));
            // Unlike OpenFileAsync, a failure here goes to ErrorMessage.
            if (baseResult.IsError) { ErrorMessage = baseResult.FirstError.Description; return; }

            var viewsResult = await _sender.Send(new GetAllBodyChartCustomViewsQuery());
            var views = viewsResult.IsError
                ? new List<BodyChartViewDef>()
                : viewsResult.Value.Select(dto => new BodyChartViewDef(
                    dto.Id,
                    dto.Name,
                    Lorrenix.Infrastructure.Presentation.Services.BodyChartViewsStorage.GetFullImagePath(dto.ImageFileName))).ToList();

            CurrentDetail = new PatientFileDetailViewModel(_sender, _storageAccessor, baseResult.Value, SelectedCustomer.DisplayName ?? "(senza nome)", views);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Opens the inline create-patient form, hiding the file management box.
    /// On save, the customer list is reloaded and the newly created patient is selected.
    /// </summary>
    [RelayCommand]
    private void NewPatient()
    {
        // Selection happens through SelectedPatientEntry, so the new patient goes through the same
        // hook as a click and reloads files, consent and detail. If the reload fails or the id is
        // not found, the selection stays unchanged.
        CreatePatientForm = new CreateCustomerFormViewModel(
            _sender,
            _municipalityLookup,
            async (newId) =>
            {
                IsCreatingPatient = false;
                CreatePatientForm = null;
                await LoadCustomersAsync();
                var newCustomer = Customers.FirstOrDefault(c => c.Id == newId);
                if (newCustomer is not null)
                    SelectedPatientEntry = newCustomer;
            },
            onCancel: () =>
            {
                IsCreatingPatient = false;
                CreatePatientForm = null;
            });

        IsCreatingPatient = true;
    }

    /// <summary>
    /// Loads the full anagrafica detail for the selected customer via GetCustomerByIdQuery.
    /// </summary>
    private async Task LoadPatientDetailAsync(CustomerDto? customer)
    {
        // Cleared first so the previous patient's form is not shown while loading. Any failure
        // leaves it null.
        var version = ++_detailLoadVersion;
        PatientDetail = null;
        if (customer is null) return;

        try
        {
            var result = await _sender.Send(new GetCustomerByIdQuery(customer.Id));
            if (version != _detailLoadVersion) return;
            if (result.IsError) return;

            var vm = new CustomerDetailViewModel(_sender, _dialog, _municipalityLookup, cloudCompanyId: _cloudCompanyId, creditsProvider: _creditsProvider, storageAccessor: _storageAccessor, pdfGenerator: _pdfGenerator);
            // Closing the detail's consent form, after a consent is recorded there, rereads the page's gate.
            vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(CustomerDetailViewModel.IsCollectingConsent) && !vm.IsCollectingConsent) _ = LoadConsentStatusAsync(customer); };
            vm.LoadFrom(result.Value);
            PatientDetail = vm;
        }
        catch { /* expected fallback: the panel stays absent when the customer row can't be loaded. */ }
    }

    [RelayCommand]
    private void CloseDetail() => CurrentDetail = null;

    /// <summary>Single place that picks the selected customer from a list entry (a patient or a letter header).</summary>
    partial void OnSelectedPatientEntryChanged(object? value)
    {
        // A header cannot be selected. Resetting the entry to null re-enters this hook with null,
        // which matches neither branch, so SelectedCustomer keeps its previous value. A null entry
        // never clears SelectedCustomer.
        if (value is CustomerDto customer) SelectedCustomer = customer;
        else if (value is PatientIndexHeader) SelectedPatientEntry = null;
    }

    partial void OnSelectedCustomerChanged(CustomerDto? value)
    {
        // Switching customer cancels any in-flight consent form — the new selection
        // is a different subject and the operator gets a clean state from the gate.
        ConsentForm = null;
        IsCreatingPatient = false;
        CreatePatientForm = null;

        OnPropertyChanged(nameof(CanOpenFile));
        OnPropertyChanged(nameof(ShowConsentWarning));
        OnPropertyChanged(nameof(ShowPatientColumn));
        OnPropertyChanged(nameof(ShowFileManagement));

        // The three loads run concurrently without being awaited. Each one catches its own
        // exceptions and resets its own state before its first await.
        _ = LoadFilesAsync(value);
        _ = LoadConsentStatusAsync(value);
        _ = LoadPatientDetailAsync(value);
    }

    /// <summary>
    /// The hooks below raise the computed flags that read the changed field. A new flag must be
    /// added to the hook of every field it depends on.
    /// </summary>
    partial void OnCurrentDetailChanged(PatientFileDetailViewModel? value)
    {
        OnPropertyChanged(nameof(IsFileOpen));
        OnPropertyChanged(nameof(ShowPatientColumn));
    }

    partial void OnPatientDetailChanged(CustomerDetailViewModel? value)
    {
        OnPropertyChanged(nameof(ShowPatientDetail));
    }

    partial void OnIsCreatingPatientChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowPatientColumn));
        OnPropertyChanged(nameof(ShowFileManagement));
        OnPropertyChanged(nameof(ShowPatientDetail));
    }

    partial void OnHasClinicalConsentChanged(bool value)
    {
        OnPropertyChanged(nameof(CanOpenFile));
        OnPropertyChanged(nameof(ShowConsentWarning));
    }

    partial void OnConsentFormChanged(CollectConsentViewModel? value)
    {
        OnPropertyChanged(nameof(CanOpenFile));
        OnPropertyChanged(nameof(ShowConsentWarning));
    }
}
