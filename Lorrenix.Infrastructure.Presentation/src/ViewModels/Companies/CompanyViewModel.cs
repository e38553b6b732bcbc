/*
 * Backs a company profile screen that loads one company through a query sent via ISender and
 * exposes its supplier details, settings, contacts, bank accounts and document counters as
 * bindable properties and collections. Every successful load or save funnels the returned
 * CompanyDto through ApplyDto, which overwrites the fields and rebuilds the three collections, so
 * the screen always mirrors the latest server answer. Supplier info and settings each have a
 * start/cancel/save command trio with their own busy flag and error message. Contacts and bank
 * accounts are added through inline form view models whose callbacks close the form and apply the
 * returned DTO. Removals first ask for confirmation through the dialog service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lifter.Core.Dialog;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public partial class CompanyViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    /// <summary>
    /// Optional callback run after supplier info is saved successfully; it is not run after
    /// settings, contact or bank account changes.
    /// </summary>
    private readonly Func<Task>? _onCompanySaved;
    private readonly IMunicipalityLookup _municipalityLookup;

    /// <summary>
    /// Null until a load or save returns a company; SaveSupplierInfoAsync uses it to decide whether
    /// to reuse this id or generate a new one, and CancelEditSupplierInfo uses it to decide whether
    /// the not-configured state returns.
    /// </summary>
    private string? _companyId;

    /// <summary>
    /// Taken once from the lookup in the constructor and not refreshed afterwards.
    /// </summary>
    public IReadOnlyList<MunicipalityEntry> AllMunicipalities { get; private set; } = [];

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isNotConfigured;

    // SupplierInfo fields
    [ObservableProperty] private string _siCountryCode = "IT";
    [ObservableProperty] private bool _siIsIndividual;
    [ObservableProperty] private string _siVatId = string.Empty;
    [ObservableProperty] private string _siFiscalCode = string.Empty;
    [ObservableProperty] private string _siCompanyName = string.Empty;
    [ObservableProperty] private string _siFirstName = string.Empty;
    [ObservableProperty] private string _siLastName = string.Empty;
    [ObservableProperty] private TaxRegimeOption _siTaxRegime;
    [ObservableProperty] private string _siStreet = string.Empty;
    [ObservableProperty] private string _siStreetNumber = string.Empty;
    [ObservableProperty] private string _siPostalCode = string.Empty;
    [ObservableProperty] private string _siCity = string.Empty;
    [ObservableProperty] private string _siProvince = string.Empty;
    [ObservableProperty] private string _siCountry = "IT";
    [ObservableProperty] private string _siPhone = string.Empty;
    [ObservableProperty] private string _siFax = string.Empty;
    [ObservableProperty] private string _siEmail = string.Empty;
    [ObservableProperty] private string _siAdminReference = string.Empty;
    [ObservableProperty] private bool _siDefaultStamp;
    [ObservableProperty] private WithholdingTypeOption? _siDefaultWithholdingType;
    [ObservableProperty] private string _siDefaultWithholdingRate = string.Empty;
    [ObservableProperty] private string _siDefaultWithholdingPayReason = string.Empty;
    [ObservableProperty] private string _siDefaultRivalsaTipoCassa = string.Empty;
    [ObservableProperty] private string _siDefaultRivalsaRate = string.Empty;
    [ObservableProperty] private string _siDefaultRivalsaVatRate = string.Empty;
    /// <summary>
    /// Starts as true, unlike the other boolean defaults, and is overwritten by ApplyDto only when
    /// the DTO carries supplier info.
    /// </summary>
    [ObservableProperty] private bool _siDefaultRivalsaSubjectToWt = true;

    public IReadOnlyList<TaxRegimeOption> TaxRegimeOptions { get; } = TaxRegimeOption.All;
    public IReadOnlyList<WithholdingTypeOption> WithholdingTypeOptions { get; } = WithholdingTypeOption.All;

    [ObservableProperty] private MunicipalityEntry? _selectedSiCity;

    /// <summary>
    /// Keeps only one identity active: switching to an individual clears the company name, and
    /// switching back clears first and last name. The save command also sends only the active
    /// identity.
    /// </summary>
    partial void OnSiIsIndividualChanged(bool value)
    {
        if (value)
            SiCompanyName = string.Empty;
        else
        {
            SiFirstName = string.Empty;
            SiLastName = string.Empty;
        }
    }

    /// <summary>
    /// Drops the municipality selection once the typed city no longer matches its name, ignoring
    /// case. For example, with "Roma" selected, typing "roma" keeps the selection, while "Rom"
    /// clears it. The province already filled in is left as it is.
    /// </summary>
    partial void OnSiCityChanged(string value)
    {
        if (SelectedSiCity is not null &&
            !string.Equals(SelectedSiCity.Nome, value, StringComparison.OrdinalIgnoreCase))
        {
            SelectedSiCity = null;
        }
    }

    /// <summary>
    /// Clearing the selection returns early, so the province keeps its last value. Only a real pick
    /// overwrites it.
    /// </summary>
    partial void OnSelectedSiCityChanged(MunicipalityEntry? value)
    {
        if (value is null) return;
        SiProvince = value.Provincia;
    }

    // SupplierInfo edit
    [ObservableProperty] private bool _isEditingSupplierInfo;
    [ObservableProperty] private bool _isSavingSupplierInfo;
    [ObservableProperty] private string? _supplierInfoErrorMessage;

    // Settings fields
    [ObservableProperty] private string _logoUri = string.Empty;
    [ObservableProperty] private string _webSite = string.Empty;

    // Settings edit
    [ObservableProperty] private bool _isEditingSettings;
    [ObservableProperty] private bool _isSavingSettings;
    [ObservableProperty] private string? _settingsErrorMessage;
    [ObservableProperty] private SenderKeyOption? _selectedSenderKey;

    public IReadOnlyList<SenderKeyOption> SenderKeyOptions { get; } = SenderKeyOption.All;

    // Collections
    public ObservableCollection<CompanyContactItemViewModel> Contacts { get; } = [];
    public ObservableCollection<BankAccountItemViewModel> BankAccounts { get; } = [];
    public ObservableCollection<DocumentCounterItemViewModel> DocumentCounters { get; } = [];

    // Add-form inline visibility
    [ObservableProperty] private bool _isAddingContact;
    [ObservableProperty] private AddCompanyContactFormViewModel? _addContactForm;
    [ObservableProperty] private bool _isAddingBankAccount;
    [ObservableProperty] private AddBankAccountFormViewModel? _addBankAccountForm;

    public CompanyViewModel(ISender sender, IDialogService dialog, IMunicipalityLookup municipalityLookup, Func<Task>? onCompanySaved = null)
    {
        _sender = sender;
        _dialog = dialog;
        _municipalityLookup = municipalityLookup;
        _onCompanySaved = onCompanySaved;
        AllMunicipalities = municipalityLookup.All;
        // Assigns the backing field directly because the field has no initializer. This gives the
        // form a tax regime before any data arrives, without raising a change notification.
        _siTaxRegime = TaxRegimeOption.All[0];
        // The returned task is not awaited, so the constructor returns while the first load is
        // still running.
        LoadAsync(CancellationToken.None);
    }

    [RelayCommand]
    private async Task LoadAsync(CancellationToken ct)
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetCompanyQuery(), ct);
            if (result.IsError)
            {
                if (result.FirstError.Type == ErrorOr.ErrorType.NotFound)
                {
                    IsNotConfigured = true;
                    return;
                }

                ErrorMessage = result.FirstError.Description;
                return;
            }

            IsNotConfigured = false;
            ApplyDto(result.Value);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Overwrites every bound field from the DTO. Supplier fields are touched only when
    /// SupplierInfo is present, so without it they keep their current values.
    /// </summary>
    private void ApplyDto(CompanyDto dto)
    {
        _companyId = dto.Id;

        var si = dto.SupplierInfo;
        if (si is not null)
        {
            SiCountryCode = si.CountryCode;
            // Set before the name fields on purpose: OnSiIsIndividualChanged clears names, so
            // assigning the names afterwards keeps the loaded values.
            SiIsIndividual = si.CompanyName is null;
            SiVatId = si.VatId ?? string.Empty;
            SiFiscalCode = si.FiscalCode ?? string.Empty;
            SiCompanyName = si.CompanyName ?? string.Empty;
            SiFirstName = si.FirstName ?? string.Empty;
            SiLastName = si.LastName ?? string.Empty;
            // Matches by the option value's string form against the stored text; an unknown or
            // null regime falls back to the first option.
            SiTaxRegime = TaxRegimeOption.All.FirstOrDefault(o => o.Value.ToString() == si.TaxRegime) ?? TaxRegimeOption.All[0];
            SiStreet = si.Street;
            SiStreetNumber = si.StreetNumber ?? string.Empty;
            SiPostalCode = si.PostalCode;
            SiCity = si.City;
            SiProvince = si.Province ?? string.Empty;
            SiCountry = si.Country;
            SiPhone = si.Phone ?? string.Empty;
            SiFax = si.Fax ?? string.Empty;
            SiEmail = si.Email ?? string.Empty;
            SiAdminReference = si.AdminReference ?? string.Empty;
            SiDefaultStamp = si.ApplyStampByDefault;
            // No match leaves the withholding type unselected rather than defaulting.
            SiDefaultWithholdingType = WithholdingTypeOption.All.FirstOrDefault(o => o.Value == si.DefaultWithholdingType);
            // Formats with two decimals in invariant culture, so 20 becomes "20.00" and a null
            // rate becomes an empty box.
            SiDefaultWithholdingRate = si.DefaultWithholdingRate?.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            SiDefaultWithholdingPayReason = si.DefaultWithholdingPaymentReason ?? string.Empty;
            SiDefaultRivalsaTipoCassa = si.DefaultRivalsaTipoCassa ?? string.Empty;
            SiDefaultRivalsaRate = si.DefaultRivalsaRate?.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            SiDefaultRivalsaVatRate = si.DefaultRivalsaVatRate?.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            SiDefaultRivalsaSubjectToWt = si.DefaultRivalsaSubjectToWithholding;
        }

        LogoUri = dto.LogoUri ?? string.Empty;
        WebSite = dto.WebSite ?? string.Empty;
        // The fallback uses First, which throws if no option has the key "FatturaLorrenix".
        SelectedSenderKey = SenderKeyOptions.FirstOrDefault(o => o.Key == dto.DefaultSenderKey)
                            ?? SenderKeyOptions.First(o => o.Key == "FatturaLorrenix");

        // The collections are cleared and refilled, so item view models are recreated on every
        // apply and any state held in the old items is lost.
        Contacts.Clear();
        foreach (var c in dto.Contacts)
            Contacts.Add(new CompanyContactItemViewModel(c));

        BankAccounts.Clear();
        foreach (var b in dto.BankAccounts)
            BankAccounts.Add(new BankAccountItemViewModel(b));

        DocumentCounters.Clear();
        foreach (var dc in dto.DocumentCounters)
            DocumentCounters.Add(new DocumentCounterItemViewModel(dc, _sender, RefreshCountersAsync));
    }

    private async Task RefreshCountersAsync() =>
        await LoadAsync(CancellationToken.None);

    [RelayCommand]
    private void StartEditSupplierInfo()
    {
        SupplierInfoErrorMessage = null;
        // Clears the not-configured flag so the edit form can show even when no company exists
        // yet.
        IsNotConfigured = false;
        IsEditingSupplierInfo = true;
    }

    [RelayCommand]
    private void CancelEditSupplierInfo()
    {
        IsEditingSupplierInfo = false;
        if (_companyId is null)
            IsNotConfigured = true;
    }

    [RelayCommand]
    private async Task SaveSupplierInfoAsync(CancellationToken ct)
    {
        SupplierInfoErrorMessage = null;

        if (SiIsIndividual)
        {
            if (string.IsNullOrWhiteSpace(SiFirstName) || string.IsNullOrWhiteSpace(SiLastName))
            {
                SupplierInfoErrorMessage = "Nome e Cognome sono obbligatori per la persona fisica.";
                return;
            }
        }
        else if (string.IsNullOrWhiteSpace(SiCompanyName))
        {
            SupplierInfoErrorMessage = "La denominazione è obbligatoria.";
            return;
        }

        if (SiTaxRegime is null)
        {
            SupplierInfoErrorMessage = "Selezionare il regime fiscale.";
            return;
        }

        if (string.IsNullOrWhiteSpace(SiStreet) || string.IsNullOrWhiteSpace(SiPostalCode) || string.IsNullOrWhiteSpace(SiCity))
        {
            SupplierInfoErrorMessage = "Via, CAP e Comune della sede sono obbligatori.";
            return;
        }

        // A first save, with no company loaded, gets a freshly generated id.
        var companyId = _companyId ?? CompanyId.New().ToString();

        IsSavingSupplierInfo = true;
        try
        {
            var result = await _sender.Send(new SaveSupplierInfoCommand(
                companyId,
                SiCountryCode.Trim(),
                NullIfEmpty(SiVatId),
                NullIfEmpty(SiFiscalCode),
                SiIsIndividual ? null : SiCompanyName.Trim(),
                SiIsIndividual ? SiFirstName.Trim() : null,
                SiIsIndividual ? SiLastName.Trim() : null,
                SiTaxRegime.Value.ToString(),
                SiStreet.Trim(),
                NullIfEmpty(SiStreetNumber),
                SiPostalCode.Trim(),
                SiCity.Trim(),
                NullIfEmpty(SiProvince),
                SiCountry.Trim(),
                NullIfEmpty(SiPhone),
                NullIfEmpty(SiFax),
                NullIfEmpty(SiEmail),
                NullIfEmpty(SiAdminReference),
                SiDefaultStamp,
                SiDefaultWithholdingType?.Value,
                decimal.TryParse(SiDefaultWithholdingRate?.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var s) ? (decimal?)s : null,
                NullIfEmpty(SiDefaultWithholdingPayReason),
                NullIfEmpty(SiDefaultRivalsaTipoCassa),
                decimal.TryParse(SiDefaultRivalsaRate?.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var rr) ? (decimal?)rr : null,
                decimal.TryParse(SiDefaultRivalsaVatRate?.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var rv) ? (decimal?)rv : null,
                SiDefaultRivalsaSubjectToWt), ct);

            if (result.IsError)
            {
                SupplierInfoErrorMessage = result.FirstError.Description;
                return;
            }

            // On success the editor closes and the server's returned DTO replaces the local
            // values. The callback is invoked without being awaited.
            IsEditingSupplierInfo = false;
            IsNotConfigured = false;
            ApplyDto(result.Value);
            _onCompanySaved?.Invoke();
        }
        finally
        {
            IsSavingSupplierInfo = false;
        }
    }

    [RelayCommand]
    private void StartEditSettings()
    {
        SettingsErrorMessage = null;
        IsEditingSettings = true;
    }

    [RelayCommand]
    private void CancelEditSettings()
    {
        IsEditingSettings = false;
        // Edits are bound straight to the fields, so cancelling reloads from the server to discard
        // them. The reload is not awaited.
        LoadAsync(CancellationToken.None);
    }

    [RelayCommand]
    private async Task SaveSettingsAsync(CancellationToken ct)
    {
        SettingsErrorMessage = null;
        IsSavingSettings = true;
        try
        {
            // Empty or whitespace logo and website are sent as null. A null sender key is passed
            // through when nothing is selected.
            var result = await _sender.Send(new UpdateCompanySettingsCommand(
                NullIfEmpty(LogoUri),
                NullIfEmpty(WebSite),
                SelectedSenderKey?.Key), ct);

            if (result.IsError)
            {
                SettingsErrorMessage = result.FirstError.Description;
                return;
            }

            IsEditingSettings = false;
            ApplyDto(result.Value);
        }
        finally
        {
            IsSavingSettings = false;
        }
    }

    [RelayCommand]
    private void AddContact()
    {
        // The form reports back through two callbacks. onSaved hides the form, drops it and
        // applies the returned DTO. onCancel only hides and drops it, leaving the data untouched.
        AddContactForm = new AddCompanyContactFormViewModel(_sender,
            onSaved: dto =>
            {
                IsAddingContact = false;
                AddContactForm = null;
                ApplyDto(dto);
                return Task.CompletedTask;
            },
            onCancel: () =>
            {
                IsAddingContact = false;
                AddContactForm = null;
            });
        IsAddingContact = true;
    }

    [RelayCommand]
    private async Task RemoveContactAsync(CompanyContactItemViewModel item)
    {
        // Nothing is sent unless the user confirms in the dialog.
        var confirm = await _dialog.ShowConfirmAsync(
            "Elimina contatto",
            $"Rimuovere il contatto {item.TypeLabel} \"{item.Value}\"?",
            new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Elimina" });

        if (!confirm.Confirmed) return;

        // The contact is identified by its type and value together. Failures go to the page-level
        // ErrorMessage, not to a section message.
        var result = await _sender.Send(new RemoveCompanyContactCommand(item.Type, item.Value), CancellationToken.None);
        if (result.IsError)
            ErrorMessage = result.FirstError.Description;
        else
            ApplyDto(result.Value);
    }

    [RelayCommand]
    private void AddBankAccount()
    {
        // Mirrors AddContact: the callbacks close the inline form, and only a save applies the
        // returned DTO.
        AddBankAccountForm = new AddBankAccountFormViewModel(_sender,
            onSaved: dto =>
            {
                IsAddingBankAccount = false;
                AddBankAccountForm = null;
                ApplyDto(dto);
                return Task.CompletedTask;
            },
            onCancel: () =>
            {
                IsAddingBankAccount = false;
                AddBankAccountForm = null;
            });
        IsAddingBankAccount = true;
    }

    [RelayCommand]
    private async Task RemoveBankAccountAsync(BankAccountItemViewModel item)
    {
        var confirm = await _dialog.ShowConfirmAsync(
            "Elimina conto bancario",
            $"Rimuovere il conto \"{item.Iban}\"?",
            new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Elimina" });

        if (!confirm.Confirmed) return;

        // The account is identified by its IBAN alone. As with contacts, an error is shown in the
        // page-level ErrorMessage.
        var result = await _sender.Send(new RemoveBankAccountCommand(item.Iban), CancellationToken.None);
        if (result.IsError)
            ErrorMessage = result.FirstError.Description;
        else
            ApplyDto(result.Value);
    }

    /// <summary>
    /// Blank or whitespace-only input becomes null, and anything else is trimmed, so "  a " becomes
    /// "a".
    /// </summary>
    private static string? NullIfEmpty(string? s) =>
        string.IsNullOrWhiteSpace(s) ? null : s.Trim();
}
