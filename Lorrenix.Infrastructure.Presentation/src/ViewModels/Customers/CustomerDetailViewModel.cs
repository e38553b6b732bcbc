/*
 * Shows and edits one customer on a detail screen. LoadFrom copies a CustomerDto into bindable
 * properties and sets the state shared by the rest of the class: Id, _lastDto and the appointment
 * cache. The identity, birth-info and billing sections each follow the same cycle: start, then
 * save by sending a command through _sender and reloading, or cancel and reload. Address and
 * contact forms open inline, one at a time. Clinical consent status is loaded with a version
 * counter so that only the latest load writes its result. When the appointments module is on,
 * appointments are split into tabs, and the ones the user selects feed an invoice preview panel.
 */
using System.Collections.ObjectModel;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsForCustomer;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class CustomerDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Every query and command in this view model goes through this sender.
    /// </summary>
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    /// <summary>
    /// Optional; when it is null, ShowAppointmentsSection is false and no appointments are loaded.
    /// </summary>
    private readonly IModuleRegistry? _modules;
    private readonly IMunicipalityLookup _municipalityLookup;
    /// <summary>
    /// StartIssueInvoice does nothing while this is null or empty.
    /// </summary>
    private readonly string? _companyId;
    private readonly string? _cloudCompanyId;
    private readonly ISignatureCreditsProvider? _creditsProvider;
    private readonly IStorageProviderAccessor? _storageAccessor;
    private readonly IPrivacyPolicyPdfGenerator? _pdfGenerator;
    /// <summary>
    /// Called with the new invoice id after an invoice is issued from the preview.
    /// </summary>
    private readonly Action<string>? _onNavigateToInvoice;

    /// <summary>
    /// Empty until LoadFrom runs; every command and query built here uses it.
    /// </summary>
    [ObservableProperty] private string _id = string.Empty;
    [ObservableProperty] private CustomerType _type;
    [ObservableProperty] private string _displayName = string.Empty;
    [ObservableProperty] private string _firstName = string.Empty;
    [ObservableProperty] private string _lastName = string.Empty;
    [ObservableProperty] private string _companyName = string.Empty;
    /// <summary>
    /// Held as "M", "F" or empty; LoadFrom and SaveBirthInfoAsync translate between this and the
    /// domain gender.
    /// </summary>
    [ObservableProperty] private string _gender = string.Empty;
    [ObservableProperty] private DateTimeOffset? _dateOfBirth;
    [ObservableProperty] private string _placeOfBirth = string.Empty;
    /// <summary>
    /// Can be overwritten by OnPlaceOfBirthChanged when the place matches a municipality exactly.
    /// </summary>
    [ObservableProperty] private string _belfioreCode = string.Empty;
    [ObservableProperty] private bool _isEditingBirthInfo;
    [ObservableProperty] private bool _isSavingBirthInfo;
    [ObservableProperty] private string? _birthInfoErrorMessage;
    [ObservableProperty] private string _fiscalCode = string.Empty;
    [ObservableProperty] private string _vatNumber = string.Empty;
    [ObservableProperty] private string _sdiCode = string.Empty;
    [ObservableProperty] private string _pecAddress = string.Empty;
    [ObservableProperty] private bool _isEditingIdentity;
    [ObservableProperty] private bool _isSavingIdentity;
    [ObservableProperty] private string? _identityErrorMessage;
    [ObservableProperty] private bool _isEditingBilling;
    [ObservableProperty] private bool _isSavingBilling;
    [ObservableProperty] private string? _billingErrorMessage;
    [ObservableProperty] private bool _isAddingAddress;
    [ObservableProperty] private bool _isAddingContact;
    [ObservableProperty] private AddAddressFormViewModel? _addAddressForm;
    [ObservableProperty] private AddContactFormViewModel? _addContactForm;
    /// <summary>
    /// Upcoming and unregularized appointments are wrapped so they can be selected for invoicing;
    /// past appointments stay plain DTOs.
    /// </summary>
    [ObservableProperty] private ObservableCollection<SelectableAppointmentViewModel> _upcomingAppointments = [];
    [ObservableProperty] private ObservableCollection<SelectableAppointmentViewModel> _unregularizedAppointments = [];
    [ObservableProperty] private ObservableCollection<AppointmentDto> _pastAppointments = [];
    /// <summary>
    /// Appointments fetched once and reused by the eager and past loads; null means not fetched
    /// yet, and LoadFrom resets it.
    /// </summary>
    private IReadOnlyList<AppointmentDto>? _allAppointments;

    public ObservableCollection<AddressItemViewModel> Addresses { get; } = [];
    public ObservableCollection<ContactItemViewModel> Contacts { get; } = [];
    [ObservableProperty] private bool _isLoadingAppointments;
    [ObservableProperty] private bool _isLoadingPastAppointments;
    /// <summary>
    /// Index 2 is the past tab; OnSelectedAppointmentTabChanged loads it lazily.
    /// </summary>
    [ObservableProperty] private int _selectedAppointmentTab;
    /// <summary>
    /// A non-null preview is what makes ShowInvoicePanel true.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowInvoicePanel))]
    private AppointmentInvoicePreviewViewModel? _invoicePreview;

    // Consenso clinico (GDPR art. 9.2.h): mostrato prima della cartella clinica.
    [ObservableProperty] private bool _hasClinicalConsent;
    /// <summary>
    /// Taken from the newest consent record even when that record lacks clinical consent.
    /// </summary>
    [ObservableProperty] private DateTimeOffset? _lastConsentAt;
    [ObservableProperty] private string _consentStatusLabel = "Consenso non ancora verificato.";
    [ObservableProperty] private bool _isCollectingConsent;
    [ObservableProperty] private CollectConsentViewModel? _consentForm;

    // Salvata all'ultimo caricamento: serve al flow "Raccolta consenso" per
    // costruire il CollectConsentForm (Cognome/Nome/CF/Indirizzo precompilati).
    private CustomerDto? _lastDto;

    // Incremented on each consent status load; only the latest load writes its results.
    private int _consentLoadVersion;

    /// <summary>
    /// Derived from Gender; OnGenderChanged raises the change notices for both flags.
    /// </summary>
    public bool GenderIsMale => Gender == "M";
    public bool GenderIsFemale => Gender == "F";

    /// <summary>
    /// Without these notices, bindings to the two derived gender flags would not refresh.
    /// </summary>
    partial void OnGenderChanged(string value)
    {
        OnPropertyChanged(nameof(GenderIsMale));
        OnPropertyChanged(nameof(GenderIsFemale));
    }

    /// <summary>
    /// Recomputed on every read and capped at 10 matches for the text typed so far.
    /// </summary>
    public IReadOnlyList<MunicipalityEntry> PlaceSuggestions => _municipalityLookup.Search(PlaceOfBirth, 10);

    partial void OnPlaceOfBirthChanged(string value)
    {
        OnPropertyChanged(nameof(PlaceSuggestions));
        // Only an exact match overwrites the code; with no match, the previous or manually typed
        // code stays.
        var exact = _municipalityLookup.FindExact(value);
        if (exact is not null)
            BelfioreCode = exact.Belfiore;
    }
    /// <summary>
    /// Not stored anywhere; each SelectableAppointmentViewModel calls OnAppointmentSelectionChanged
    /// to refresh this flag.
    /// </summary>
    public bool HasSelectedAppointments =>
        UpcomingAppointments.Any(a => a.IsSelected) ||
        UnregularizedAppointments.Any(a => a.IsSelected);

    public bool ShowInvoicePanel => InvoicePreview is not null;

    private void OnAppointmentSelectionChanged()
    {
        OnPropertyChanged(nameof(HasSelectedAppointments));
    }

    /// <summary>
    /// False when no module registry was supplied.
    /// </summary>
    public bool ShowAppointmentsSection =>
        _modules?.IsEnabled(LorrenixModule.Appointments) ?? false;

    public bool IsPerson => Type == CustomerType.Person;
    public bool IsCompany => Type == CustomerType.Company;

    /// <summary>
    /// Only the sender, dialog service and municipality lookup are required; the optional services
    /// are passed to the consent form and the invoice preview.
    /// </summary>
    public CustomerDetailViewModel(ISender sender, IDialogService dialog, IMunicipalityLookup municipalityLookup, IModuleRegistry? modules = null, string? companyId = null, Action<string>? onNavigateToInvoice = null, string? cloudCompanyId = null, ISignatureCreditsProvider? creditsProvider = null, IStorageProviderAccessor? storageAccessor = null, IPrivacyPolicyPdfGenerator? pdfGenerator = null)
    {
        _sender = sender;
        _dialog = dialog;
        _municipalityLookup = municipalityLookup;
        _modules = modules;
        _companyId = companyId;
        _onNavigateToInvoice = onNavigateToInvoice;
        _cloudCompanyId = cloudCompanyId;
        _creditsProvider = creditsProvider;
        _storageAccessor = storageAccessor;
        _pdfGenerator = pdfGenerator;
    }

    [RelayCommand]
    private void StartIssueInvoice()
    {
        // Selections can come from both the upcoming and the unregularized lists.
        var selected = UpcomingAppointments.Concat(UnregularizedAppointments)
            .Where(a => a.IsSelected)
            .Select(a => a.Appointment)
            .ToList();

        if (selected.Count == 0 || string.IsNullOrEmpty(_companyId))
            return;

        // Appointments only exist after LoadFrom, which sets _lastDto, so the null-forgiving
        // operator relies on that order.
        InvoicePreview = new AppointmentInvoicePreviewViewModel(
            _sender,
            _companyId,
            _lastDto!,
            selected,
            invoiceId =>
            {
                // On success the panel closes, selections clear and the lists are fetched again
                // before navigating to the new invoice.
                InvoicePreview = null;
                foreach (var a in UpcomingAppointments.Concat(UnregularizedAppointments))
                    a.IsSelected = false;
                _ = LoadEagerAppointmentsAsync(CancellationToken.None);
                _onNavigateToInvoice?.Invoke(invoiceId);
            },
            onCancel: () => InvoicePreview = null);
    }

    [RelayCommand]
    private void StartEditIdentity()
    {
        IdentityErrorMessage = null;
        IsEditingIdentity = true;
    }

    [RelayCommand]
    private void CancelEditIdentity()
    {
        // The form binds straight to the loaded properties, so cancelling reloads the customer to
        // throw away typed values.
        IsEditingIdentity = false;
        IdentityErrorMessage = null;
        _ = ReloadAsync(default);
    }

    [RelayCommand]
    private async Task SaveIdentityAsync(CancellationToken ct)
    {
        IdentityErrorMessage = null;
        IsSavingIdentity = true;
        try
        {
            ErrorOr<Updated> result;
            if (IsPerson)
            {
                // Validated here, before any command is sent; returning jumps to the finally
                // block, so the saving flag still resets.
                if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
                {
                    IdentityErrorMessage = "Nome e cognome sono obbligatori.";
                    return;
                }
                result = await _sender.Send(
                    new UpdatePersonNameCommand(Id, FirstName.Trim(), LastName.Trim()), ct);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(CompanyName))
                {
                    IdentityErrorMessage = "La ragione sociale è obbligatoria.";
                    return;
                }
                result = await _sender.Send(
                    new UpdateCompanyNameCommand(Id, CompanyName.Trim()), ct);
            }
            // On failure the section stays in edit mode and shows the first error's description.
            if (result.IsError)
            {
                IdentityErrorMessage = result.FirstError.Description;
                return;
            }
            IsEditingIdentity = false;
            // Reloading refreshes every field from the server and also closes the address and
            // contact forms.
            await ReloadAsync(ct);
        }
        finally
        {
            // Runs on success, on validation errors, on command errors and on exceptions alike.
            IsSavingIdentity = false;
        }
    }

    [RelayCommand]
    private void StartEditBirthInfo()
    {
        BirthInfoErrorMessage = null;
        IsEditingBirthInfo = true;
    }

    [RelayCommand]
    private void CancelEditBirthInfo()
    {
        // Reloading restores the birth values; ReloadAsync itself does not reset
        // IsEditingBirthInfo, so it is cleared here.
        IsEditingBirthInfo = false;
        BirthInfoErrorMessage = null;
        _ = ReloadAsync(default);
    }

    [RelayCommand]
    private async Task SaveBirthInfoAsync(CancellationToken ct)
    {
        BirthInfoErrorMessage = null;
        IsSavingBirthInfo = true;
        try
        {
            // "M" becomes "Male", "F" becomes "Female", and an empty value is sent as null.
            string? gender = Gender == "M" ? "Male" : Gender == "F" ? "Female" : null;
            // Only the calendar date in the value's own offset is kept; the time and offset are
            // dropped.
            DateOnly? date = DateOfBirth.HasValue ? DateOnly.FromDateTime(DateOfBirth.Value.Date) : null;
            // Blank text is sent as null rather than as an empty string.
            string? place = string.IsNullOrWhiteSpace(PlaceOfBirth) ? null : PlaceOfBirth.Trim();
            string? belfiore = string.IsNullOrWhiteSpace(BelfioreCode) ? null : BelfioreCode.Trim();

            var result = await _sender.Send(
                new UpdatePersonBirthInfoCommand(Id, gender, date, place, belfiore), ct);
            if (result.IsError)
            {
                BirthInfoErrorMessage = result.FirstError.Description;
                return;
            }
            // Cleared here because ReloadAsync does not reset the birth-info edit flag.
            IsEditingBirthInfo = false;
            await ReloadAsync(ct);
        }
        finally
        {
            IsSavingBirthInfo = false;
        }
    }

    [RelayCommand]
    private void SelectBirthMale() => Gender = "M";

    [RelayCommand]
    private void SelectBirthFemale() => Gender = "F";

    [RelayCommand]
    private void StartEditBilling()
    {
        BillingErrorMessage = null;
        IsEditingBilling = true;
    }

    [RelayCommand]
    private void CancelEditBilling()
    {
        IsEditingBilling = false;
        BillingErrorMessage = null;
        _ = ReloadAsync(default);
    }

    [RelayCommand]
    private async Task SaveBillingAsync(CancellationToken ct)
    {
        BillingErrorMessage = null;
        IsSavingBilling = true;
        try
        {
            // Each blank billing field is sent as null and the others are trimmed.
            var result = await _sender.Send(
                new UpdateCustomerBillingInfoCommand(
                    Id,
                    FiscalCode: string.IsNullOrWhiteSpace(FiscalCode) ? null : FiscalCode.Trim(),
                    VatNumber: string.IsNullOrWhiteSpace(VatNumber) ? null : VatNumber.Trim(),
                    SdiCode: string.IsNullOrWhiteSpace(SdiCode) ? null : SdiCode.Trim(),
                    PecAddress: string.IsNullOrWhiteSpace(PecAddress) ? null : PecAddress.Trim()),
                ct);
            if (result.IsError)
            {
                BillingErrorMessage = result.FirstError.Description;
                return;
            }
            IsEditingBilling = false;
            await ReloadAsync(ct);
        }
        finally
        {
            IsSavingBilling = false;
        }
    }

    [RelayCommand]
    private void StartAddAddress()
    {
        // The address and contact forms are exclusive: opening one closes the other.
        AddContactForm = null;
        IsAddingContact = false;
        OpenAddressForm(original: null);
    }

    private void OpenAddressForm(AddressDto? original)
    {
        // The same form adds and edits; a null original means a new address. onSaved reloads, and
        // the reload closes the form.
        AddAddressForm = new AddAddressFormViewModel(
            _sender,
            Id,
            _municipalityLookup,
            onSaved: () => ReloadAsync(default),
            onCancel: () => { IsAddingAddress = false; AddAddressForm = null; },
            original: original);
        IsAddingAddress = true;
    }

    private void HandleEditAddress(AddressItemViewModel item)
    {
        AddContactForm = null;
        IsAddingContact = false;
        OpenAddressForm(item.Dto);
    }

    private async void HandleRemoveAddress(AddressItemViewModel item)
    {
        // The remove command identifies the address by all of its fields, not by an id.
        var d = item.Dto;
        var confirmed = await _dialog.ShowConfirmAsync(
            title: "Elimina indirizzo",
            message: $"Vuoi eliminare l'indirizzo in {d.Street} {d.StreetNumber}, {d.City}?",
            options: new DialogOptions
            {
                ButtonSet = DialogButtonSet.OkCancel,
                OkText = "Elimina",
                CancelText = "Annulla"
            });
        // Declining the dialog changes nothing.
        if (!confirmed.Confirmed) return;

        var result = await _sender.Send(
            new RemoveAddressCommand(Id, d.Type, d.Street, d.StreetNumber, d.City, d.Province, d.PostalCode, d.Country),
            default);
        // A failed removal returns without a reload and without any message.
        if (result.IsError) return;

        await ReloadAsync(default);
    }

    [RelayCommand]
    private void StartAddContact()
    {
        AddAddressForm = null;
        IsAddingAddress = false;
        // A null original opens an empty form for a new contact.
        OpenContactForm(original: null);
    }

    private void OpenContactForm(ContactDto? original)
    {
        AddContactForm = new AddContactFormViewModel(
            _sender,
            Id,
            onSaved: () => ReloadAsync(default),
            onCancel: () => { IsAddingContact = false; AddContactForm = null; },
            original: original);
        IsAddingContact = true;
    }

    private void HandleEditContact(ContactItemViewModel item)
    {
        AddAddressForm = null;
        IsAddingAddress = false;
        OpenContactForm(item.Dto);
    }

    private async void HandleRemoveContact(ContactItemViewModel item)
    {
        var d = item.Dto;
        var confirmed = await _dialog.ShowConfirmAsync(
            title: "Elimina contatto",
            message: $"Vuoi eliminare il contatto {d.Type}: {d.Value}?",
            options: new DialogOptions
            {
                ButtonSet = DialogButtonSet.OkCancel,
                OkText = "Elimina",
                CancelText = "Annulla"
            });
        if (!confirmed.Confirmed) return;

        // The contact is identified by its type and value.
        var result = await _sender.Send(
            new RemoveContactCommand(Id, d.Type, d.Value),
            default);
        if (result.IsError) return;

        await ReloadAsync(default);
    }

    [RelayCommand]
    private void StartCollectConsent()
    {
        // Chiude le altre form aperte prima di aprire quella consenso.
        IsAddingAddress = false;
        IsAddingContact = false;
        AddAddressForm = null;
        AddContactForm = null;

        // The other forms are already closed; without a loaded customer there is nothing to
        // prefill, so no consent form opens.
        if (_lastDto is null) return;

        ConsentForm = new CollectConsentViewModel(
            _sender,
            _lastDto,
            onCompleted: async _ =>
            {
                IsCollectingConsent = false;
                ConsentForm = null;
                // Only the consent status is reloaded, not the whole customer.
                await LoadConsentStatusAsync(default);
            },
            onCancel: () =>
            {
                IsCollectingConsent = false;
                ConsentForm = null;
            },
            cloudCompanyId: _cloudCompanyId,
            creditsProvider: _creditsProvider,
            storageAccessor: _storageAccessor,
            pdfGenerator: _pdfGenerator);
        IsCollectingConsent = true;
    }

    private async Task LoadConsentStatusAsync(CancellationToken ct)
    {
        // Each call takes a new version. For example, if load A gets version 3 and load B starts
        // with version 4 before A's query returns, A sees the mismatch after its await and writes
        // nothing.
        var version = ++_consentLoadVersion;
        // Defaults are shown while loading, so a previous customer's consent never stays on
        // screen.
        HasClinicalConsent = false;
        LastConsentAt = null;
        ConsentStatusLabel = IsPerson
            ? "Consenso clinico mancante: necessario per aprire una cartella clinica."
            : "Il consenso si raccoglie solo per le persone fisiche.";

        // Companies, and a customer with no Id yet, stop here with the default label.
        if (!IsPerson || string.IsNullOrEmpty(Id)) return;

        try
        {
            var history = await _sender.Send(new GetConsentHistoryQuery(Id), ct);
            if (version != _consentLoadVersion) return;
            if (history.IsError)
            {
                ConsentStatusLabel = "Stato consenso non disponibile.";
                return;
            }

            // Confrontiamo l'orario dell'ultimo consenso con la data di
            // modifica dell'informativa corrente: se l'informativa è più
            // recente, il paziente va ricontattato (consenso "vecchio").
            var currentDef = await _sender.Send(new GetConsentDefinitionQuery(), ct);
            if (version != _consentLoadVersion) return;
            // If the definition cannot be read, the date is null, staleness is not checked and a
            // clinical grant counts as current.
            var informativaVersionDate = currentDef.IsError ? (DateTimeOffset?)null : currentDef.Value.LastUpdatedAt;

            // Only the newest record counts; a clinical grant in an older record is ignored if the
            // newest record lacks it.
            var record = history.Value
                .OrderByDescending(r => r.CollectedAt)
                .FirstOrDefault();

            var hasClinical = record is not null &&
                record.Decisions.Any(d => d.Category == ConsentTreatmentCategory.ClinicalFile && d.Granted);

            // Versione del record precedente all'ultima modifica dell'informativa?
            var stale = hasClinical && informativaVersionDate is not null
                        && record!.CollectedAt < informativaVersionDate.Value;

            HasClinicalConsent = hasClinical && !stale;
            LastConsentAt = record?.CollectedAt;

            // The last two cases separate a newest record without clinical consent from no record
            // at all.
            ConsentStatusLabel = (hasClinical, stale) switch
            {
                (true, false) => $"Consenso clinico OK (registrato il {record!.CollectedAt.LocalDateTime:dd/MM/yyyy}).",
                (true, true) => $"Consenso DA AGGIORNARE: informativa aggiornata il {informativaVersionDate!.Value.LocalDateTime:dd/MM/yyyy}.",
                (false, _) when record is not null => "Ultimo consenso non include il trattamento clinico: occorre raccoglierne uno nuovo.",
                _ => "Nessun consenso registrato: usa il bottone qui sotto per raccoglierlo."
            };
        }
        catch (Exception ex)
        {
            // Errors are shown only for the latest load; a cancelled query also lands in this
            // catch block.
            if (version != _consentLoadVersion) return;
            ConsentStatusLabel = $"Errore lettura consenso: {ex.Message}";
        }
    }

    private async Task ReloadAsync(CancellationToken ct)
    {
        // If the query fails, the screen keeps its current values and any open form stays open.
        var r = await _sender.Send(new GetCustomerByIdQuery(Id), ct);
        if (r.IsError) return;
        LoadFrom(r.Value);
        // Reloading closes the inline forms and the identity and billing edit modes, but not
        // birth-info editing.
        IsAddingAddress = false;
        IsAddingContact = false;
        AddAddressForm = null;
        AddContactForm = null;
        IsEditingIdentity = false;
        IsEditingBilling = false;
    }

    /// <summary>
    /// Public entry point for filling the screen; ReloadAsync also calls it with fresh data.
    /// </summary>
    public void LoadFrom(CustomerDto dto)
    {
        // Kept for the consent form and the appointments' invoice, which need the loaded name, fiscal
        // code and address.
        _lastDto = dto;
        Id = dto.Id;
        Type = dto.Type;
        DisplayName = dto.DisplayName ?? string.Empty;
        FirstName = dto.PersonName?.FirstName ?? string.Empty;
        LastName = dto.PersonName?.LastName ?? string.Empty;
        CompanyName = dto.CompanyName ?? string.Empty;
        // Maps the domain gender to "M" or "F"; a missing or other value becomes empty.
        Gender = dto.BirthInfo?.Gender == Lorrenix.Domain.Customers.Gender.Male ? "M"
                : dto.BirthInfo?.Gender == Lorrenix.Domain.Customers.Gender.Female ? "F"
                : string.Empty;
        // The date becomes midnight; since the DateTime's kind is unspecified, the local offset is
        // applied.
        DateOfBirth = dto.BirthInfo is { } b
            ? new DateTimeOffset(b.DateOfBirth.ToDateTime(TimeOnly.MinValue))
            : null;
        // Setting the place runs OnPlaceOfBirthChanged, which can change BelfioreCode, so the next
        // line must run after it for the stored code to win.
        PlaceOfBirth = dto.BirthInfo?.PlaceOfBirth ?? string.Empty;
        BelfioreCode = dto.BirthInfo?.BelfioreCode ?? string.Empty;
        FiscalCode = dto.BillingInfo?.FiscalCode ?? string.Empty;
        VatNumber = dto.BillingInfo?.VatNumber ?? string.Empty;
        SdiCode = dto.BillingInfo?.SdiCode ?? string.Empty;
        PecAddress = dto.BillingInfo?.PecAddress ?? string.Empty;
        // Each item receives the remove and edit handlers above as callbacks.
        Addresses.Clear();
        foreach (var a in dto.Addresses)
            Addresses.Add(new AddressItemViewModel(a, HandleRemoveAddress, HandleEditAddress));
        Contacts.Clear();
        foreach (var c in dto.Contacts)
            Contacts.Add(new ContactItemViewModel(c, HandleRemoveContact, HandleEditContact));
        // These values are derived from Type and the module registry and have no generated
        // notices, so they are raised here.
        OnPropertyChanged(nameof(IsPerson));
        OnPropertyChanged(nameof(IsCompany));
        OnPropertyChanged(nameof(ShowAppointmentsSection));
        // Started after Id and Type are set, because the status depends on both.
        _ = LoadConsentStatusAsync(CancellationToken.None);

        if (ShowAppointmentsSection)
        {
            _allAppointments = null;
            // Emptying the past list lets the Count check in OnSelectedAppointmentTabChanged load
            // it again for this customer.
            PastAppointments = [];
            // Moving to tab 0 also runs OnSelectedAppointmentTabChanged, which loads nothing for
            // that index.
            SelectedAppointmentTab = 0;
            _ = LoadEagerAppointmentsAsync(CancellationToken.None);
        }
    }

    private async Task LoadEagerAppointmentsAsync(CancellationToken ct)
    {
        IsLoadingAppointments = true;
        try
        {
            var result = await _sender.Send(
                new GetAppointmentsForCustomerQuery(Id), ct);
            // On error the previous lists and cache stay as they were.
            if (result.IsError) return;

            _allAppointments = result.Value;
            // One instant is used for both filters. An appointment from 10:00 to 11:00 viewed at
            // 10:30 has started but not ended, so it appears in neither list.
            var now = DateTimeOffset.Now;
            // New collections replace the old ones, so any earlier selections are dropped.
            UpcomingAppointments = new(
                _allAppointments
                    .Where(a => a.Start >= now)
                    .OrderBy(a => a.Start)
                    .Select(a => new SelectableAppointmentViewModel(a, OnAppointmentSelectionChanged)));
            UnregularizedAppointments = new(
                _allAppointments
                    .Where(a => a.End < now && !a.IsRegularized)
                    .OrderByDescending(a => a.Start)
                    .Select(a => new SelectableAppointmentViewModel(a, OnAppointmentSelectionChanged)));
        }
        finally
        {
            IsLoadingAppointments = false;
        }
    }

    private async Task LoadPastAppointmentsAsync(CancellationToken ct)
    {
        // When the eager load has already filled the cache, past appointments are filtered locally
        // with no query and no loading flag.
        if (_allAppointments is not null)
        {
            var now = DateTimeOffset.Now;
            // Past means ended before now, regularized or not, with the most recent first.
            PastAppointments = new(
                _allAppointments
                    .Where(a => a.End < now)
                    .OrderByDescending(a => a.Start));
            return;
        }

        IsLoadingPastAppointments = true;
        try
        {
            var result = await _sender.Send(
                new GetAppointmentsForCustomerQuery(Id), ct);
            if (result.IsError) return;

            _allAppointments = result.Value;
            var now = DateTimeOffset.Now;
            PastAppointments = new(
                _allAppointments
                    .Where(a => a.End < now)
                    .OrderByDescending(a => a.Start));
        }
        finally
        {
            IsLoadingPastAppointments = false;
        }
    }

    /// <summary>
    /// The loading flag stops a second concurrent fetch. If the cache exists, an empty past list is
    /// only rebuilt locally.
    /// </summary>
    partial void OnSelectedAppointmentTabChanged(int value)
    {
        // Index 2 = tab "Passati": lazy load alla prima apertura.
        if (value == 2 && PastAppointments.Count == 0 && !IsLoadingPastAppointments)
            _ = LoadPastAppointmentsAsync(CancellationToken.None);
    }

}
