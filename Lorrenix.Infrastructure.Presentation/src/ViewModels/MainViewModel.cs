/*
 * Runs the main window's shell state for an Avalonia MVVM app: the company selector, the current
 * page, the sidebar layout, credit counters, module-gated menu flags, the help drawer and the
 * support pages. The constructor starts an async company load that reads companies through the
 * sender, picks one and assigns SelectedCompany. That assignment triggers a handler that persists
 * the choice, syncs the licence, may log the operator out, refreshes credits, re-raises module
 * flags and rebuilds the current page for the new company. Navigation commands replace CurrentPage
 * with a fresh view model built from the injected services. Dispose must be called to detach the
 * event handlers added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Layout;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lifter.Core.Dialog;
using Lorrenix.Application.Agent;
using Lorrenix.Application;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Companies.Queries.GetAllCompanies;
using Lorrenix.Application.Companies.Queries.GetSelectedCompanyId;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Help;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Operators.Commands.LogoutOperator;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Application.PurchaseInvoices;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;
using Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;
using Lorrenix.Infrastructure.Presentation.ViewModels.Commercialista;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.ViewModels.Dashboard;
using Lorrenix.Infrastructure.Presentation.ViewModels.Help;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.License;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.Maintenance;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;
using Lorrenix.Infrastructure.Presentation.ViewModels.PurchaseInvoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;
using Lorrenix.Infrastructure.Presentation.ViewModels.Settings;
using Lorrenix.Infrastructure.Presentation.ViewModels.TesseraSanitaria;
using Lorrenix.Licensing;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels;

public partial class MainViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// Mediator-style sender used for every query and command this class issues, and passed on to
    /// nearly every page view model.
    /// </summary>
    private readonly ISender _sender;
    private readonly Lorrenix.Application.Agent.IAgentChatService? _agentChat;
    private readonly IDialogService _dialog;
    private readonly IFatturaHtmlService _htmlService;
    private readonly IFatturaPreviewService _previewService;
    private readonly IModuleRegistry _modules;
    private readonly IFolderBookmarkStore _folderBookmarkStore;
    private readonly IStorageProviderAccessor _storageProviderAccessor;
    private readonly IEnumerable<IPurchaseInvoiceImporter> _purchaseInvoiceImporters;
    private readonly ICompanyPreferenceRepository _companyPreferenceRepository;
    private readonly IBackupService _backupService;
    private readonly ILicenseService _licenseService;
    private readonly IInvoiceCreditsProvider? _creditsProvider;
    private readonly ISignatureCreditsProvider? _signatureCreditsProvider;
    private readonly IPrivacyPolicyPdfGenerator? _privacyPdfGenerator;
    /// <summary>
    /// Created here rather than injected; one instance is shared by every page that needs
    /// municipality lookups.
    /// </summary>
    private readonly IMunicipalityLookup _municipalityLookup = new MunicipalityLookupService();
    private readonly ISupportServerClient? _supportClient;
    /// <summary>
    /// Non-null only when a support client was supplied; it is built once in the constructor and
    /// disposed in Dispose.
    /// </summary>
    public NotificationBellViewModel? NotificationBell { get; }
    private readonly IModelDownloadService _modelDownloadService;
    private readonly ILlmGeneratorService _llmGenerator;
    private readonly IHelpSearchService _helpSearch;
    private readonly ILlmModelSelectionService _modelSelection;
    private readonly IModelDownloadTracker _modelDownloadTracker;
    private readonly ICurrentOperatorContext _currentOperator;
    private readonly IModuleActivationInterceptor? _moduleActivationInterceptor;
    private readonly IOperatorDialogService? _operatorDialogs;
    private readonly IInactivityWatchdog? _operatorWatchdog;
    private readonly IAppInfoService _appInfo;
    private readonly ILanPairingServer _lanPairingServer;
    private readonly ISignalingTokenProvider? _signalingTokenProvider;
    /// <summary>
    /// The page the shell displays; every navigation assigns a new instance, so page state is not
    /// kept across visits.
    /// </summary>
    [ObservableProperty]
    private ViewModelBase _currentPage;

    /// <summary>
    /// Replaced as a whole collection on each successful load instead of being edited in place, so
    /// bindings see a single property change.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<CompanySelectorItemViewModel> _availableCompanies = new();

    /// <summary>
    /// Any change runs the generated OnSelectedCompanyChanged hook, which drives the whole
    /// company-switch sequence.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CreditsLabel))]
    private CompanySelectorItemViewModel _selectedCompany;

    /// <summary>
    /// Null means no figure is available (no provider or no cloud id); the label is then empty and
    /// HasCreditsInfo is false.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CreditsLabel))]
    [NotifyPropertyChangedFor(nameof(HasCreditsInfo))]
    private int? _invoiceCredits;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SignatureCreditsLabel))]
    [NotifyPropertyChangedFor(nameof(HasSignatureCreditsInfo))]
    private int? _signatureCredits;

    /// <summary>
    /// Set to true when the company query fails or returns no rows, and back to false after a
    /// non-empty load.
    /// </summary>
    [ObservableProperty]
    private bool _hasNoCompany;

    [ObservableProperty]
    private string _creditsDebugInfo = string.Empty;

    /// <summary>
    /// Re-entrancy guard for RefreshCreditsAsync; it also lets the view show a busy state.
    /// </summary>
    [ObservableProperty]
    private bool _isRefreshingCredits;
    // Sidebar (compact) e sezione Impostazioni (expandable)
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SidebarWidth))]
    [NotifyPropertyChangedFor(nameof(SidebarItemPadding))]
    [NotifyPropertyChangedFor(nameof(SidebarSubItemPadding))]
    [NotifyPropertyChangedFor(nameof(SidebarItemHorizontalContentAlignment))]
    [NotifyPropertyChangedFor(nameof(IsSettingsItemVisible))]
    [NotifyPropertyChangedFor(nameof(IsIntegrationsItemVisible))]
    private bool _isSidebarCompact;

    /// <summary>
    /// Starts expanded, while the integrations section starts collapsed.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSettingsItemVisible))]
    private bool _isSettingsSectionExpanded = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsIntegrationsItemVisible))]
    private bool _isIntegrationsSectionExpanded;

    /// <summary>
    /// Help contestuale: stato del drawer e VM condiviso fra tutte le viste.
    /// </summary>
    [ObservableProperty]
    private bool _isHelpDrawerOpen;

    /// <summary>
    /// Stays null until the drawer is first toggled; after that the same instance is reused.
    /// </summary>
    [ObservableProperty]
    private HelpViewModel? _helpDrawer;

    /// <summary>
    /// Compact rail is 56 units wide, just room for icons; the expanded sidebar is 220.
    /// </summary>
    public double SidebarWidth => IsSidebarCompact ? 56d : 220d;

    /// <summary>
    /// Thickness(horizontal, vertical): compact drops the side padding so icons can centre,
    /// expanded indents by 20 on each side; vertical stays 10 in both modes.
    /// </summary>
    public Thickness SidebarItemPadding => IsSidebarCompact ? new Thickness(0, 10) : new Thickness(20, 10);

    /// <summary>
    /// Sub-items get 28 instead of 20 so they sit indented under their section header when
    /// expanded.
    /// </summary>
    public Thickness SidebarSubItemPadding => IsSidebarCompact ? new Thickness(0, 8) : new Thickness(28, 8);

    /// <summary>
    /// Allineamento orizzontale delle voci della sidebar: in modalità expanded il
    /// contenuto (icona + label) è allineato a sinistra; in modalità compatta la rail
    /// ospita solo le icone, che vengono centrate.
    /// </summary>
    public HorizontalAlignment SidebarItemHorizontalContentAlignment => IsSidebarCompact
        ? HorizontalAlignment.Center
        : HorizontalAlignment.Left;

    /// <summary>
    /// Le voci della sezione Impostazioni sono sempre visibili in modalità compatta;
    /// altrimenti solo quando <see cref="IsSettingsSectionExpanded"/> è true.
    /// </summary>
    public bool IsSettingsItemVisible => IsSidebarCompact || IsSettingsSectionExpanded;

    /// <summary>
    /// Le voci della sezione Integrazioni sono sempre visibili in modalità compatta;
    /// altrimenti solo quando <see cref="IsIntegrationsSectionExpanded"/> è true.
    /// </summary>
    public bool IsIntegrationsItemVisible => IsSidebarCompact || IsIntegrationsSectionExpanded;

    /// <summary>
    /// Flipping this raises change notifications for width, paddings, alignment and both section
    /// visibility flags via the attributes on the field.
    /// </summary>
    [RelayCommand]
    private void ToggleSidebarCompact() => IsSidebarCompact = !IsSidebarCompact;

    [RelayCommand]
    private void ToggleSettingsSection() => IsSettingsSectionExpanded = !IsSettingsSectionExpanded;

    [RelayCommand]
    private void ToggleIntegrationsSection() => IsIntegrationsSectionExpanded = !IsIntegrationsSectionExpanded;

    /// <summary>
    /// A non-breaking space keeps the number and word together, e.g. 42 becomes "42 crediti" and
    /// never wraps between them.
    /// </summary>
    public string CreditsLabel =>
        InvoiceCredits.HasValue ? $"{InvoiceCredits}\u00A0crediti" : string.Empty;

    public bool HasCreditsInfo => InvoiceCredits.HasValue;

    public string SignatureCreditsLabel =>
        SignatureCredits.HasValue ? $"{SignatureCredits}\u00A0firme" : string.Empty;

    public bool HasSignatureCreditsInfo => SignatureCredits.HasValue;

    /// <summary>
    /// Each flag is read live from the registry on every get, so the view only updates when a
    /// PropertyChanged for it is raised explicitly.
    /// </summary>
    public bool IsHelpCenterEnabled => _modules.IsEnabled(LorrenixModule.HelpCenter);
    public bool IsAiAgentEnabled => _modules.IsEnabled(LorrenixModule.AiAgent);
    public bool IsAiAgentActionsEnabled => _modules.IsEnabled(LorrenixModule.AiAgentActions);
    public bool IsInvoiceSemanticSearchEnabled => _modules.IsEnabled(LorrenixModule.InvoiceSemanticSearch);
    public bool IsProductCatalogEnabled => _modules.IsEnabled(LorrenixModule.ProductCatalog);
    public bool IsPassiveInvoiceCycleEnabled => _modules.IsEnabled(LorrenixModule.PassiveInvoiceCycle);
    public bool IsOperatorsModuleEnabled => _modules.IsEnabled(LorrenixModule.Operators);
    public bool IsDataPrivacyModuleEnabled => _modules.IsEnabled(LorrenixModule.DataPrivacy);
    public bool IsAppointmentsModuleEnabled => _modules.IsEnabled(LorrenixModule.Appointments);
    public bool IsPatientFilesModuleEnabled => _modules.IsEnabled(LorrenixModule.PatientFiles);
    /// <summary>
    /// Tied to the PatientFiles module: this settings entry has no module of its own.
    /// </summary>
    public bool IsBodyChartCustomViewsSettingsEnabled => _modules.IsEnabled(LorrenixModule.PatientFiles);
    public bool IsRemoteAccessModuleEnabled => _modules.IsEnabled(LorrenixModule.RemoteAccess);
    public bool IsTesseraSanitariaModuleEnabled => _modules.IsEnabled(LorrenixModule.TesseraSanitaria);
    public bool IsGoogleCalendarSyncEnabled => _modules.IsEnabled(LorrenixModule.GoogleCalendarSync);

    /// <summary>
    /// True when any AI sub-feature is enabled — drives visibility of the
    /// shared "Impostazioni IA" entry in the sidebar.
    /// </summary>
    public bool IsAiSettingsEnabled => IsHelpCenterEnabled || IsAiAgentEnabled;

    /// <summary>
    /// Null when no operator is signed in, and admin then reads as false.
    /// </summary>
    public string? CurrentOperatorName => _currentOperator.Current?.Name;
    public bool IsCurrentOperatorAdmin => _currentOperator.Current?.IsAdmin ?? false;

    public MainViewModel(
        ISender sender,
        IDialogService dialog,
        IFatturaHtmlService htmlService,
        IFatturaPreviewService previewService,
        IModuleRegistry modules,
        IFolderBookmarkStore folderBookmarkStore,
        IStorageProviderAccessor storageProviderAccessor,
        IEnumerable<IPurchaseInvoiceImporter> purchaseInvoiceImporters,
        ICompanyPreferenceRepository companyPreferenceRepository,
        IBackupService backupService,
        ILicenseService licenseService,
        IModelDownloadService modelDownloadService,
        ILlmGeneratorService llmGenerator,
        IHelpSearchService helpSearch,
        ILlmModelSelectionService modelSelectionService,
        IModelDownloadTracker modelDownloadTracker,
        ICurrentOperatorContext currentOperator,
        IAppInfoService appInfo,
        ILanPairingServer lanPairingServer,
        IInvoiceCreditsProvider? creditsProvider = null,
        ISignatureCreditsProvider? signatureCreditsProvider = null,
        IPrivacyPolicyPdfGenerator? privacyPdfGenerator = null,
        IModuleActivationInterceptor? moduleActivationInterceptor = null,
        IOperatorDialogService? operatorDialogs = null,
        IInactivityWatchdog? operatorWatchdog = null,
        ISignalingTokenProvider? signalingTokenProvider = null,
        Lorrenix.Infrastructure.Presentation.ViewModels.Support.ISupportServerClient? supportServerClient = null,
        Lorrenix.Application.Agent.IAgentChatService? agentChatService = null)
    {
        _sender = sender;
        _dialog = dialog;
        _htmlService = htmlService;
        _previewService = previewService;
        _modules = modules;
        _folderBookmarkStore = folderBookmarkStore;
        _storageProviderAccessor = storageProviderAccessor;
        _purchaseInvoiceImporters = purchaseInvoiceImporters;
        _companyPreferenceRepository = companyPreferenceRepository;
        _backupService = backupService;
        _licenseService = licenseService;
        _modelDownloadService = modelDownloadService;
        _llmGenerator = llmGenerator;
        _helpSearch = helpSearch;
        _modelSelection = modelSelectionService;
        _modelDownloadTracker = modelDownloadTracker;
        _currentOperator = currentOperator;
        _appInfo = appInfo;
        _lanPairingServer = lanPairingServer;
        _creditsProvider = creditsProvider;
        _signatureCreditsProvider = signatureCreditsProvider;
        _privacyPdfGenerator = privacyPdfGenerator;
        _moduleActivationInterceptor = moduleActivationInterceptor;
        _operatorDialogs = operatorDialogs;
        _operatorWatchdog = operatorWatchdog;
        _signalingTokenProvider = signalingTokenProvider;
        _supportClient = supportServerClient;
        // The agent chat service is kept only when its availability is not NotSupported; a null
        // service stays null because null differs from NotSupported. Agent chat navigation then
        // does nothing.
        _agentChat = agentChatService?.Availability != Lorrenix.Application.Help.LlmAvailability.NotSupported
            ? agentChatService
            : null;
        if (_supportClient != null)
        {
            // Clicking a notification opens that ticket's detail page.
            NotificationBell = new NotificationBellViewModel(
                _supportClient,
                ticketId => NavigateToTicketDetail(ticketId));
        }

        // Both subscriptions are removed in Dispose; until then the registry and operator context
        // hold a reference to this instance.
        _modules.ModuleStateChanged += OnModuleStateChanged;
        _currentOperator.OperatorChanged += OnOperatorChanged;
        // The dashboard starts with an empty company id; the discarded company load replaces it
        // once a company is chosen.
        _currentPage = new DashboardViewModel(_sender, string.Empty, _modules);
        _ = LoadCompaniesAsync();
    }

    /// <summary>
    /// Ricarica la lista delle aziende (es. dopo una sincronizzazione) preservando
    /// la selezione corrente se possibile.
    /// </summary>
    public Task RefreshAfterSyncAsync() => LoadCompaniesAsync(preserveSelection: true);

    /// <summary>
    /// Raises every module flag whatever module changed, since the argument is ignored; cheaper to
    /// reason about than mapping modules to properties.
    /// </summary>
    private void OnModuleStateChanged(LorrenixModule _)
    {
        OnPropertyChanged(nameof(IsHelpCenterEnabled));
        OnPropertyChanged(nameof(IsAiAgentEnabled));
        OnPropertyChanged(nameof(IsAiAgentActionsEnabled));
        OnPropertyChanged(nameof(IsInvoiceSemanticSearchEnabled));
        OnPropertyChanged(nameof(IsProductCatalogEnabled));
        OnPropertyChanged(nameof(IsPassiveInvoiceCycleEnabled));
        OnPropertyChanged(nameof(IsOperatorsModuleEnabled));
        OnPropertyChanged(nameof(IsDataPrivacyModuleEnabled));
        OnPropertyChanged(nameof(IsAppointmentsModuleEnabled));
        OnPropertyChanged(nameof(IsPatientFilesModuleEnabled));
        OnPropertyChanged(nameof(IsBodyChartCustomViewsSettingsEnabled));
        OnPropertyChanged(nameof(IsTesseraSanitariaModuleEnabled));
        OnPropertyChanged(nameof(IsRemoteAccessModuleEnabled));
        OnPropertyChanged(nameof(IsGoogleCalendarSyncEnabled));
        OnPropertyChanged(nameof(IsAiSettingsEnabled));
    }

    /// <summary>
    /// The operator argument is ignored; the two properties re-read the context when the view asks
    /// again.
    /// </summary>
    private void OnOperatorChanged(OperatorDto? _)
    {
        OnPropertyChanged(nameof(CurrentOperatorName));
        OnPropertyChanged(nameof(IsCurrentOperatorAdmin));
    }

    private async Task LoadCompaniesAsync(bool preserveSelection = false)
    {
        // Loads all companies; on failure or an empty list the existing selection and page are
        // left untouched and credits are not refreshed.
        var result = await _sender.Send(new GetAllCompaniesQuery());

        if (result.IsError || result.Value.Count == 0)
        {
            HasNoCompany = true;
            return;
        }

        var items = result.Value
            .Select(c =>
            {
                // Uses the company name when present; otherwise joins first and last name and
                // trims, so a missing last name leaves just the first name and missing supplier
                // info gives an empty string, which then falls back to the id.
                var name = c.SupplierInfo?.CompanyName
                    ?? $"{c.SupplierInfo?.FirstName} {c.SupplierInfo?.LastName}".Trim();
                return new CompanySelectorItemViewModel(
                    c.Id,
                    string.IsNullOrWhiteSpace(name) ? c.Id : name,
                    c.CloudId);
            })
            .ToList();

        // Replaced before SelectedCompany is set so the chosen item is already in the collection
        // the selector binds to.
        AvailableCompanies = new ObservableCollection<CompanySelectorItemViewModel>(items);
        HasNoCompany = false;

        // Se l'utente è già su una company e stiamo solo aggiornando la lista
        // (es. post-sync), tieni la selezione e ricarica i crediti — non sovrascrivere
        // la dashboard già renderizzata.
        CompanySelectorItemViewModel preferred;
        if (preserveSelection && SelectedCompany is not null)
        {
            // Keeps the current company by id on a refresh; if it vanished from the new list the
            // first company is used instead.
            preferred = items.FirstOrDefault(c => c.Id == SelectedCompany.Id) ?? items[0];
        }
        else
        {
            // On a full load the persisted selection wins; an error or an id no longer in the list
            // falls back to the first company.
            var selectedResult = await _sender.Send(new GetSelectedCompanyIdQuery());
            preferred = selectedResult.IsError
                ? items[0]
                : items.FirstOrDefault(c => c.Id == selectedResult.Value) ?? items[0];
        }

        // Assigning an item that differs from the current one runs OnSelectedCompanyChanged. That
        // persists the selection, syncs the licence and recreates the page, even on a
        // preserveSelection refresh where the id is unchanged. The operator is logged out only when
        // another company was selected before, not on a new main window's first load.
        SelectedCompany = preferred;

        // A full load always resets to the dashboard for the chosen company, even if the user was
        // elsewhere.
        if (!preserveSelection)
            CurrentPage = new DashboardViewModel(_sender, SelectedCompany?.Id ?? string.Empty, _modules);

        // The company-change handler also calls this; whichever call starts second returns at once
        // while the first is still running.
        await RefreshCreditsAsync();
    }

    [RelayCommand]
    private async Task RefreshCreditsAsync()
    {
        // Skips overlapping refreshes rather than queuing them; the values from the running call
        // are kept.
        if (IsRefreshingCredits)
            return;

        IsRefreshingCredits = true;

        try
        {
            var cloudId = SelectedCompany?.CloudId;
            // Without a provider or a cloud id both counters are cleared, which hides both labels.
            if (_creditsProvider is null || string.IsNullOrWhiteSpace(cloudId))
            {
                InvoiceCredits = null;
                SignatureCredits = null;
                return;
            }

            // Signature credits are fetched only after invoice credits return; if the first call
            // throws, signature credits keep their old value and the flag is still cleared in
            // finally.
            InvoiceCredits = await _creditsProvider.GetCreditsAsync(cloudId);
            SignatureCredits = _signatureCreditsProvider is null
                ? null
                : await _signatureCreditsProvider.GetCreditsAsync(cloudId);
        }
        finally
        {
            IsRefreshingCredits = false;
        }
    }

    /// <summary>
    /// Generated property-change hook with old and new values; a null new value does nothing.
    /// </summary>
    partial void OnSelectedCompanyChanged(CompanySelectorItemViewModel? oldValue, CompanySelectorItemViewModel newValue)
    {
        if (newValue is null)
            return;

        // A switch counts only when an earlier company existed with a different id, so the first
        // selection and a same-id refresh never log the operator out. The task is not awaited.
        _ = HandleSelectedCompanyChangedAsync(newValue, oldValue is not null && oldValue.Id != newValue.Id);
    }

    private async Task HandleSelectedCompanyChangedAsync(CompanySelectorItemViewModel value, bool companySwitched)
    {
        // The order matters. The selection is persisted first, then the licence is synced, the
        // operator is logged out on a switch from another company, credits are refreshed, module
        // flags are re-raised and, last, the page is rebuilt with the new company's modules.
        await _sender.Send(new SetSelectedCompanyCommand(value.Id));

        // Refresh the license for the newly selected company. If the operators module
        // is active, also force a logout: switching company changes the data context,
        // and a stale operator session belonging to the previous company must not carry over.
        await _licenseService.SyncAsync();
        // Operator logout runs only on a real switch and only when the Operators module is on for
        // the licence just synced.
        if (companySwitched && _modules.IsEnabled(LorrenixModule.Operators))
            await _sender.Send(new LogoutOperatorCommand());

        // Credits are tied to the new company's cloud id, so they are reloaded before the page
        // rebuild.
        await RefreshCreditsAsync();

        // Module flags are re-raised after the licence sync so menu visibility reflects the new
        // company.
        RefreshModuleFlagsAfterCompanySwitch();

        // Done last so the rebuilt page is constructed against the updated licence, modules and
        // company id.
        RecreateCurrentPageForSelectedCompany();
    }

    // Force re-evaluation of module-gated UI when switching tenant: module flags
    // are read per company, and bindings don't listen for those changes on their own.
    private void RefreshModuleFlagsAfterCompanySwitch()
    {
        OnPropertyChanged(nameof(IsHelpCenterEnabled));
        OnPropertyChanged(nameof(IsAiAgentEnabled));
        OnPropertyChanged(nameof(IsAiAgentActionsEnabled));
        OnPropertyChanged(nameof(IsInvoiceSemanticSearchEnabled));
        OnPropertyChanged(nameof(IsProductCatalogEnabled));
        OnPropertyChanged(nameof(IsPassiveInvoiceCycleEnabled));
        OnPropertyChanged(nameof(IsOperatorsModuleEnabled));
        OnPropertyChanged(nameof(IsDataPrivacyModuleEnabled));
        OnPropertyChanged(nameof(IsAppointmentsModuleEnabled));
        OnPropertyChanged(nameof(IsPatientFilesModuleEnabled));
        OnPropertyChanged(nameof(IsBodyChartCustomViewsSettingsEnabled));
        OnPropertyChanged(nameof(IsTesseraSanitariaModuleEnabled));
        OnPropertyChanged(nameof(IsRemoteAccessModuleEnabled));
        OnPropertyChanged(nameof(IsGoogleCalendarSyncEnabled));
    }

    private void RecreateCurrentPageForSelectedCompany()
    {
        // An empty id is used when nothing is selected, matching the navigation commands.
        var companyId = SelectedCompany?.Id ?? string.Empty;

        // Rebuilds the page of the same type with the current company's data; types not listed,
        // such as licence, AI settings or support pages, fall to the default arm and keep their
        // existing instance.
        CurrentPage = CurrentPage switch
        {
            DashboardViewModel => new DashboardViewModel(_sender, companyId, _modules),
            CustomersViewModel => new CustomersViewModel(_sender, _dialog, _municipalityLookup, _modules, companyId,
                onNavigateToInvoice: NavigateToInvoicesAndOpen,
                cloudCompanyId: SelectedCompany?.CloudId,
                creditsProvider: _signatureCreditsProvider,
                storageAccessor: _storageProviderAccessor,
                pdfGenerator: _privacyPdfGenerator),
            CatalogViewModel => new CatalogViewModel(_sender),
            InvoicesViewModel => new InvoicesViewModel(
                _sender,
                _dialog,
                _htmlService,
                _previewService,
                companyId,
                _modules),
            PurchaseInvoicesViewModel => new PurchaseInvoicesViewModel(_sender, companyId, _folderBookmarkStore, _storageProviderAccessor, _purchaseInvoiceImporters, _companyPreferenceRepository),
            CompanyViewModel => new CompanyViewModel(
                _sender,
                _dialog,
                _municipalityLookup,
                () => LoadCompaniesAsync()),
            ModulesSettingsViewModel => new ModulesSettingsViewModel(_modules, _appInfo, _moduleActivationInterceptor),
            RemoteAccessSettingsViewModel => new RemoteAccessSettingsViewModel(
                _sender,
                parent => new LanPairingViewModel(_sender, _lanPairingServer, parent, _signalingTokenProvider)),
            GoogleCalendarSettingsViewModel => new GoogleCalendarSettingsViewModel(
                _sender,
                (parent, auth) => new GoogleCalendarDeviceCodeDialogViewModel(_sender, parent, auth)),
            OperatorsManagementViewModel when _operatorDialogs is not null && _operatorWatchdog is not null => new OperatorsManagementViewModel(_sender, _currentOperator, _operatorDialogs, _operatorWatchdog),
            PrivacyHubViewModel => new PrivacyHubViewModel(_sender, _privacyPdfGenerator, _storageProviderAccessor),
            WeeklyPlannerViewModel => new Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel(_sender, _modules),
            PatientFilesViewModel => new PatientFilesViewModel(
                _sender,
                _storageProviderAccessor,
                _dialog,
                _municipalityLookup,
                SelectedCompany?.CloudId,
                _signatureCreditsProvider,
                _privacyPdfGenerator),
            BodyChartCustomViewsSettingsViewModel => new BodyChartCustomViewsSettingsViewModel(_sender, _storageProviderAccessor),
            FattureInCloudImportViewModel => new FattureInCloudImportViewModel(_sender, _storageProviderAccessor),
            CommercialViewModel => new CommercialViewModel(_sender, _modules, companyId),
            MaintenanceViewModel => new MaintenanceViewModel(_backupService, _storageProviderAccessor, _dialog, _sender, SelectedCompany?.CloudId, _creditsProvider, _signatureCreditsProvider),
            ResourceManagementViewModel => new ResourceManagementViewModel(_sender),
            TesseraSanitariaSettingsViewModel => new TesseraSanitariaSettingsViewModel(_sender),
            StsSubmissionsViewModel => new StsSubmissionsViewModel(_sender),
            Lorrenix.Infrastructure.Presentation.ViewModels.Agent.AgentChatViewModel =>
                _agentChat is null
                    ? new DashboardViewModel(_sender, SelectedCompany?.Id ?? string.Empty, _modules)
                    : new Lorrenix.Infrastructure.Presentation.ViewModels.Agent.AgentChatViewModel(
                        _agentChat, _sender,
                        getCompanyId: () => SelectedCompany?.Id ?? string.Empty,
                        systemPrompt: Lorrenix.Application.Agent.AgentToolRegistry.BuildAgentSystemPrompt(),
                        helpSearch: _helpSearch),
            _ => CurrentPage
        };
    }

    /// <summary>
    /// Each navigation builds a fresh dashboard for the selected company, or for an empty id when
    /// none is selected.
    /// </summary>
    [RelayCommand]
    private void NavigateToDashboard()
    {
        CurrentPage = new DashboardViewModel(_sender, SelectedCompany?.Id ?? string.Empty, _modules);
    }

    [RelayCommand]
    private void NavigateToCustomers()
    {
        var companyId = SelectedCompany?.Id ?? string.Empty;
        // Opening an invoice from the customers page routes through NavigateToInvoicesAndOpen,
        // which switches the shell to the invoices page.
        CurrentPage = new CustomersViewModel(_sender, _dialog, _municipalityLookup, _modules, companyId,
            onNavigateToInvoice: NavigateToInvoicesAndOpen,
            cloudCompanyId: SelectedCompany?.CloudId,
            creditsProvider: _signatureCreditsProvider,
            storageAccessor: _storageProviderAccessor,
            pdfGenerator: _privacyPdfGenerator);
    }

    [RelayCommand]
    private void NavigateToInvoices()
    {
        var companyId = SelectedCompany?.Id ?? string.Empty;
        CurrentPage = new InvoicesViewModel(_sender, _dialog, _htmlService, _previewService, companyId, _modules);
    }

    /// <summary>
    /// Used as a callback from the customers page to jump straight to one invoice.
    /// </summary>
    private void NavigateToInvoicesAndOpen(string invoiceId)
    {
        var companyId = SelectedCompany?.Id ?? string.Empty;
        var vm = new InvoicesViewModel(_sender, _dialog, _htmlService, _previewService, companyId, _modules);
        // The page is shown before the open starts, so the invoice opens inside the visible page.
        CurrentPage = vm;
        // Fire and forget.
        _ = vm.OpenInvoiceAsync(invoiceId);
    }

    [RelayCommand]
    private void NavigateToCompany()
    {
        // The callback reloads companies without preserving the selection, which re-reads the
        // persisted company and ends on the dashboard when the page invokes it.
        CurrentPage = new CompanyViewModel(_sender, _dialog, _municipalityLookup, () => LoadCompaniesAsync());
    }

    [RelayCommand]
    private void NavigateToCatalog()
    {
        CurrentPage = new CatalogViewModel(_sender);
    }

    [RelayCommand]
    private void NavigateToPurchaseInvoices()
    {
        var companyId = SelectedCompany?.Id ?? string.Empty;
        // The same bookmark store, importers and preference repository instances are handed to
        // each new purchase invoices page.
        CurrentPage = new PurchaseInvoicesViewModel(_sender, companyId, _folderBookmarkStore, _storageProviderAccessor, _purchaseInvoiceImporters, _companyPreferenceRepository);
    }

    [RelayCommand]
    private void NavigateToModulesSettings()
    {
        // The optional interceptor may be null; it is passed through as is.
        CurrentPage = new ModulesSettingsViewModel(_modules, _appInfo, _moduleActivationInterceptor);
    }

    [RelayCommand]
    private void NavigateToOperators()
    {
        // Without both optional operator services this command silently does nothing.
        if (_operatorDialogs is null || _operatorWatchdog is null)
            return;

        CurrentPage = new OperatorsManagementViewModel(_sender, _currentOperator, _operatorDialogs, _operatorWatchdog);
    }

    [RelayCommand]
    private void NavigateToPrivacy()
    {
        // The PDF generator is optional and may be passed as null.
        CurrentPage = new PrivacyHubViewModel(_sender, _privacyPdfGenerator, _storageProviderAccessor);
    }

    [RelayCommand]
    private void NavigateToRemoteAccess()
    {
        // The factory builds the LAN pairing view model on demand, with the settings page as its
        // parent.
        CurrentPage = new RemoteAccessSettingsViewModel(
            _sender,
            parent => new LanPairingViewModel(_sender, _lanPairingServer, parent, _signalingTokenProvider));
    }

    [RelayCommand]
    private void NavigateToGoogleCalendarSettings()
    {
        // The factory creates the device-code dialog view model when the settings page asks for
        // one, passing the page and auth data it supplies.
        CurrentPage = new GoogleCalendarSettingsViewModel(
            _sender,
            (parent, auth) => new GoogleCalendarDeviceCodeDialogViewModel(_sender, parent, auth));
    }

    [RelayCommand]
    private void NavigateToTesseraSanitariaSettings()
    {
        CurrentPage = new TesseraSanitariaSettingsViewModel(_sender);
    }

    [RelayCommand]
    private void NavigateToAiSettings()
    {
        // Not rebuilt on a company switch; the page stays as is because the switch falls to its
        // default arm.
        CurrentPage = new AiSettingsViewModel(_modelSelection, _llmGenerator, _modelDownloadService, _modelDownloadTracker);
    }

    [RelayCommand]
    private void NavigateToStsSubmissions()
    {
        CurrentPage = new StsSubmissionsViewModel(_sender);
    }

    [RelayCommand]
    private void NavigateToAppointments()
    {
        // Same planner type that the company-switch rebuild recreates.
        CurrentPage = new Lorrenix.Infrastructure.Presentation.ViewModels.Appointments.WeeklyPlannerViewModel(_sender, _modules);
    }

    [RelayCommand]
    private void NavigateToPatientFiles()
    {
        // Receives the cloud id, which is null when no company is selected or the company has
        // none.
        CurrentPage = new PatientFilesViewModel(
            _sender,
            _storageProviderAccessor,
            _dialog,
            _municipalityLookup,
            SelectedCompany?.CloudId,
            _signatureCreditsProvider,
            _privacyPdfGenerator);
    }

    [RelayCommand]
    private void NavigateToBodyChartCustomViewsSettings()
    {
        CurrentPage = new BodyChartCustomViewsSettingsViewModel(_sender, _storageProviderAccessor);
    }

    [RelayCommand]
    private void NavigateToAppointmentResources()
    {
        CurrentPage = new ResourceManagementViewModel(_sender);
    }

    [RelayCommand]
    private void NavigateToMaintenance()
    {
        // Passed the cloud id and both optional credit providers, any of which may be null.
        CurrentPage = new MaintenanceViewModel(_backupService, _storageProviderAccessor, _dialog, _sender, SelectedCompany?.CloudId, _creditsProvider, _signatureCreditsProvider);
    }

    [RelayCommand]
    private void NavigateToFattureInCloudImport()
    {
        CurrentPage = new FattureInCloudImportViewModel(_sender, _storageProviderAccessor);
    }

    [RelayCommand]
    private void NavigateToCommercialista()
    {
        var companyId = SelectedCompany?.Id ?? string.Empty;
        // The company id is empty when nothing is selected.
        CurrentPage = new CommercialViewModel(_sender, _modules, companyId);
    }

    [RelayCommand]
    private void NavigateToLicense()
    {
        // Not recreated on a company switch; only the licence service is passed.
        CurrentPage = new LicenseViewModel(_licenseService);
    }

    [RelayCommand]
    private void NavigateToAgentChat()
    {
        // Stays on the current page when agent chat was not kept at construction.
        if (_agentChat is null) return;
        CurrentPage = new Lorrenix.Infrastructure.Presentation.ViewModels.Agent.AgentChatViewModel(
            _agentChat,
            _sender,
            getCompanyId: () => SelectedCompany?.Id ?? string.Empty,
            systemPrompt: Lorrenix.Application.Agent.AgentToolRegistry.BuildAgentSystemPrompt(),
            helpSearch: _helpSearch);
    }

    [RelayCommand]
    private void NavigateToSupport()
    {
        // Without a support client the support pages cannot be reached.
        if (_supportClient is null) return;
        CurrentPage = new SupportViewModel(
            _supportClient,
            NavigateToTicketDetail,
            NavigateToNewTicket);
    }

    /// <summary>
    /// Entered from the notification bell, the support list and the new-ticket page after creation.
    /// </summary>
    private void NavigateToTicketDetail(System.Guid ticketId)
    {
        if (_supportClient is null) return;
        // Best-effort mark-as-read delle relative notifiche, poi apri detail
        _ = MarkTicketNotificationsReadAsync(ticketId);
        // The back callback returns to a freshly built support list.
        CurrentPage = new Lorrenix.Infrastructure.Presentation.ViewModels.Support.TicketDetailViewModel(
            ticketId,
            _supportClient,
            () => NavigateToSupport());
    }

    private async Task MarkTicketNotificationsReadAsync(System.Guid ticketId)
    {
        if (_supportClient is null) return;
        try
        {
            // Only unread notifications for this ticket are marked, one call each, then the bell
            // reloads; any exception is swallowed, so a failure midway leaves the remaining ones
            // unread.
            var notifs = await _supportClient.GetNotificationsAsync(onlyUnread: true);
            foreach (var n in notifs.Where(n => n.TicketId == ticketId))
                await _supportClient.MarkReadAsync(n.Id);
            if (NotificationBell is not null) await NotificationBell.RefreshAsync();
        }
        catch { /* best-effort */ }
    }

    private void NavigateToNewTicket()
    {
        if (_supportClient is null) return;
        // After a ticket is created the shell opens its detail page; cancelling goes back to the
        // support list.
        CurrentPage = new Lorrenix.Infrastructure.Presentation.ViewModels.Support.NewTicketViewModel(
            _supportClient,
            id => NavigateToTicketDetail(id),
            () => NavigateToSupport());
    }

    [RelayCommand]
    private void ToggleHelpDrawer()
    {
        // Lazy load: la prima apertura istanzia il VM del drawer.
        // OpenDocumentRequested viene inoltrato alla shell; CloseDrawerRequested chiude il drawer.
        if (HelpDrawer is null)
        {
            // The drawer is built once and its event handlers are attached once, so reopening
            // never stacks duplicate subscriptions.
            var drawer = new HelpViewModel(_sender, _modelDownloadService, _llmGenerator, _helpSearch);
            drawer.OpenDocumentRequested += (svc, path, anchor) => OpenHelpDocumentRequested?.Invoke(svc, path, anchor);
            drawer.CloseDrawerRequested += () => IsHelpDrawerOpen = false;
            HelpDrawer = drawer;
        }

        // Toggles on every call, including the first, which therefore opens the drawer.
        IsHelpDrawerOpen = !IsHelpDrawerOpen;
    }

    /// <summary>
    /// Closes without disposing the drawer, so its state survives the next opening.
    /// </summary>
    [RelayCommand]
    private void CloseHelpDrawer() => IsHelpDrawerOpen = false;

    /// <summary>
    /// Forwards help-document requests from the drawer; the shell decides how to display the
    /// document.
    /// </summary>
    public event Action<Lorrenix.Application.Help.IHelpSearchService, string /*relPath*/, string? /*anchor*/>? OpenHelpDocumentRequested;

    /// <summary>
    /// Raised for a full logout or user switch; the shell handles what follows.
    /// </summary>
    public event Action? LogoutRequested;

    /// <summary>
    /// Always raises LogoutRequested, whether or not the Operators module is on.
    /// </summary>
    [RelayCommand]
    private void SwitchUser() => LogoutRequested?.Invoke();

    [RelayCommand]
    private async Task Logout()
    {
        // Con il modulo Operatori attivo si chiude solo la sessione dell'operatore.
        if (_modules.IsEnabled(LorrenixModule.Operators))
        {
            await _sender.Send(new LogoutOperatorCommand());
            return;
        }

        // Reached only when the Operators module is off; the operator path returns earlier without
        // raising the event.
        LogoutRequested?.Invoke();
    }

    /// <summary>
    /// Detaches the constructor's handlers and disposes the bell; the help drawer and current page
    /// are not disposed here.
    /// </summary>
    public void Dispose()
    {
        _modules.ModuleStateChanged -= OnModuleStateChanged;
        _currentOperator.OperatorChanged -= OnOperatorChanged;
        NotificationBell?.Dispose();
    }
}
