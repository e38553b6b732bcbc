/*
 * Backs a quick customer-creation form for either a person or a company, bound to the view through
 * observable properties and relay commands. Any change to first name, last name, gender, date of
 * birth, place of birth or Belfiore code re-runs the fiscal-code calculation. That calculation
 * fills FiscalCode only once all of its inputs are present. Typing a place name refreshes the
 * suggestions and, on an exact match, sets the Belfiore code. Saving checks the minimum fields for
 * the chosen type and sends a create command through the sender. It then either shows the first
 * error or passes the new id to the onSaved callback.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Domain.Customers;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

/// <summary>
/// ViewModel inline per la creazione rapida di un cliente dalla search box del checkout.
/// Campi minimi: tipo + dati fiscali essenziali. Per dati completi si usa il form full.
/// </summary>
public partial class CreateCustomerFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Receives the new customer's Id after a successful save; it is awaited inside SaveAsync, so
    /// IsSaving stays true until the callback finishes.
    /// </summary>
    private readonly Func<string, Task> _onSaved;
    private readonly Action _onCancel;
    private readonly IMunicipalityLookup _municipalityLookup;

    /// <summary>
    /// IsPerson and IsCompany match only "Person" and "Company"; any other value makes both false,
    /// and SaveAsync then takes the company branch.
    /// </summary>
    [ObservableProperty] private string _customerType = "Person";
    [ObservableProperty] private string _firstName = string.Empty;
    [ObservableProperty] private string _lastName = string.Empty;
    [ObservableProperty] private string _companyName = string.Empty;

    /// <summary>
    /// These are plain computed getters, so OnCustomerTypeChanged has to raise their change
    /// notifications by hand.
    /// </summary>
    public bool IsPerson => CustomerType == "Person";
    public bool IsCompany => CustomerType == "Company";

    /// <summary>
    /// Holds "M" or "F", or empty when nothing is chosen; empty blocks the auto calculation and
    /// sends a null gender on save.
    /// </summary>
    [ObservableProperty] private string _gender = string.Empty;
    [ObservableProperty] private DateTimeOffset? _dateOfBirth;

    public bool GenderIsMale => Gender == "M";
    public bool GenderIsFemale => Gender == "F";

    /// <summary>
    /// Lista suggerimenti comuni per autocomplete. Calcolata dalla query corrente via
    /// IMunicipalityLookup. Aggiornata quando PlaceOfBirth cambia.
    /// Cap a 10 per non rallentare il render.
    /// </summary>
    public IReadOnlyList<MunicipalityEntry> PlaceSuggestions => _municipalityLookup.Search(PlaceOfBirth, 10);

    [ObservableProperty] private string _placeOfBirth = string.Empty;
    [ObservableProperty] private string _belfioreCode = string.Empty;
    [ObservableProperty] private string _fiscalCode = string.Empty;
    [ObservableProperty] private string _vatNumber = string.Empty;
    [ObservableProperty] private string _sdiCode = string.Empty;
    [ObservableProperty] private string _pecAddress = string.Empty;

    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isSaving;

    public CreateCustomerFormViewModel(
        ISender sender,
        IMunicipalityLookup municipalityLookup,
        Func<string, Task> onSaved,
        Action onCancel)
    {
        _sender = sender;
        _municipalityLookup = municipalityLookup;
        _onSaved = onSaved;
        _onCancel = onCancel;
    }

    partial void OnCustomerTypeChanged(string value)
    {
        OnPropertyChanged(nameof(IsPerson));
        OnPropertyChanged(nameof(IsCompany));
    }

    partial void OnFirstNameChanged(string value) => TryAutoCalculateFiscalCode();

    partial void OnLastNameChanged(string value) => TryAutoCalculateFiscalCode();

    partial void OnGenderChanged(string value)
    {
        OnPropertyChanged(nameof(GenderIsMale));
        OnPropertyChanged(nameof(GenderIsFemale));
        TryAutoCalculateFiscalCode();
    }

    partial void OnDateOfBirthChanged(DateTimeOffset? value) => TryAutoCalculateFiscalCode();

    /// <summary>Aggiorna i suggerimenti e, se il testo coincide con un comune noto,
    /// imposta il codice Belfiore corrispondente.</summary>
    partial void OnPlaceOfBirthChanged(string value)
    {
        // PlaceSuggestions re-queries the lookup on every read, so this notification makes the
        // bound list refresh with the new text.
        OnPropertyChanged(nameof(PlaceSuggestions));
        var match = _municipalityLookup.FindExact(value);
        // Without an exact match, BelfioreCode keeps whatever value it already had.
        if (match is not null)
        {
            BelfioreCode = match.Belfiore;
        }
        TryAutoCalculateFiscalCode();
    }

    partial void OnBelfioreCodeChanged(string value) => TryAutoCalculateFiscalCode();

    /// <summary>Invocato quando l'utente sceglie un comune dal dropdown
    /// suggestions. Auto-imposta PlaceOfBirth + BelfioreCode e ricalcola CF.</summary>
    public void SelectMunicipality(MunicipalityEntry entry)
    {
        // Setting PlaceOfBirth first runs OnPlaceOfBirthChanged, which may already set a code; the
        // explicit assignment that follows makes the chosen entry's code win.
        PlaceOfBirth = entry.Nome;
        BelfioreCode = entry.Belfiore;
    }

    /// <summary>
    /// Quando i campi necessari sono tutti forniti, calcola automaticamente il CF e lo
    /// riempie nel campo.
    /// </summary>
    private void TryAutoCalculateFiscalCode()
    {
        // Returning here leaves FiscalCode untouched, so a code typed by hand or computed earlier
        // stays put; the Belfiore code must be exactly 4 characters after trimming, e.g. " A123 "
        // passes.
        if (string.IsNullOrWhiteSpace(FirstName) ||
            string.IsNullOrWhiteSpace(LastName) ||
            string.IsNullOrWhiteSpace(Gender) ||
            !DateOfBirth.HasValue ||
            string.IsNullOrWhiteSpace(BelfioreCode) ||
            BelfioreCode.Trim().Length != 4)
        {
            return;
        }

        // The guard only ensures Gender is non-empty, so any value other than "M" is treated as
        // female here.
        var g = Gender == "M" ? Domain.Customers.Gender.Male : Domain.Customers.Gender.Female;
        // Only the calendar date of the picked value is kept; the time part is dropped.
        var d = DateOnly.FromDateTime(DateOfBirth.Value.Date);
        FiscalCode = ItalianFiscalCodeCalculator.Calculate(
            LastName.Trim(), FirstName.Trim(), g, d, BelfioreCode.Trim());
    }

    [RelayCommand] private void SelectPerson() => CustomerType = "Person";
    [RelayCommand] private void SelectCompany() => CustomerType = "Company";
    [RelayCommand] private void SelectMale() => Gender = "M";
    [RelayCommand] private void SelectFemale() => Gender = "F";

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        // Clears the previous attempt's error; the early returns below still run the finally
        // block, so IsSaving is always reset.
        ErrorMessage = null;
        IsSaving = true;
        try
        {
            if (IsPerson)
            {
                if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
                {
                    ErrorMessage = "Nome e cognome sono obbligatori.";
                    return;
                }

                // Maps "M" to "Male" and "F" to "Female"; an unset gender is sent as null.
                var genderStr = Gender == "M" ? "Male" : Gender == "F" ? "Female" : null;
                var dob = DateOfBirth is { } d ? DateOnly.FromDateTime(d.Date) : (DateOnly?)null;
                var result = await _sender.Send(new CreatePersonCustomerCommand(
                    FirstName.Trim(),
                    LastName.Trim(),
                    genderStr,
                    dob,
                    NullIfEmpty(PlaceOfBirth),
                    NullIfEmpty(BelfioreCode),
                    NullIfEmpty(FiscalCode),
                    NullIfEmpty(VatNumber),
                    NullIfEmpty(SdiCode),
                    NullIfEmpty(PecAddress)), ct);
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
                // Exceptions from Send or from the callback are not caught here; they propagate
                // after finally resets IsSaving.
                await _onSaved(result.Value.Id);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(CompanyName))
                {
                    ErrorMessage = "La ragione sociale è obbligatoria.";
                    return;
                }

                // The company branch sends no name, gender, birth or Belfiore data, even if those
                // fields were filled before switching type.
                var result = await _sender.Send(new CreateCompanyCustomerCommand(
                    CompanyName.Trim(),
                    NullIfEmpty(FiscalCode),
                    NullIfEmpty(VatNumber),
                    NullIfEmpty(SdiCode),
                    NullIfEmpty(PecAddress)), ct);
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
                await _onSaved(result.Value.Id);
            }
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Trims kept values and turns blank ones into null, e.g. "  IT123 " becomes "IT123" and "   "
    /// becomes null.
    /// </summary>
    private static string? NullIfEmpty(string? v) => string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}
