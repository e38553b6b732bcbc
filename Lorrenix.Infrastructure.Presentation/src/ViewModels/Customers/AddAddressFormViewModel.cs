/*
 * Drives a form that either creates a customer address or edits an existing one, sending commands
 * through the injected sender and reporting the outcome through callbacks supplied by the caller.
 * When an original address is passed in, the fields start from its values. Saving then removes
 * that original before adding the edited version, and re-adds the original if the add fails or is
 * cancelled. The city field is paired with a municipality picker: choosing an entry fills the
 * province, and typing a different city name drops the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class AddAddressFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly string _customerId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;
    /// <summary>
    /// Null when creating. When set, it holds the address exactly as loaded, so the removal command
    /// can name it and the restore can re-add it.
    /// </summary>
    private readonly AddressDto? _originalDto;
    private readonly IMunicipalityLookup _municipalityLookup;

    public IReadOnlyList<AddressTypeOption> AddressTypes { get; } = AddressTypeOption.All;

    public bool IsEditing => _originalDto is not null;

    public string FormTitle => IsEditing ? "Modifica indirizzo" : "Nuovo indirizzo";

    /// <summary>
    /// Full list of municipalities for the autocomplete dropdown.
    /// </summary>
    public IReadOnlyList<MunicipalityEntry> AllMunicipalities { get; }

    [ObservableProperty]
    private AddressTypeOption _addressType = AddressTypeOption.All[0];

    [ObservableProperty]
    private string _street = string.Empty;

    [ObservableProperty]
    private string _streetNumber = string.Empty;

    [ObservableProperty]
    private string _city = string.Empty;

    [ObservableProperty]
    private string _province = string.Empty;

    [ObservableProperty]
    private string _postalCode = string.Empty;

    [ObservableProperty]
    private string _country = "IT";

    [ObservableProperty]
    private MunicipalityEntry? _selectedCity;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isSaving;

    public AddAddressFormViewModel(
        ISender sender,
        string customerId,
        IMunicipalityLookup municipalityLookup,
        Func<Task> onSaved,
        Action onCancel,
        AddressDto? original = null)
    {
        _sender = sender;
        _customerId = customerId;
        _municipalityLookup = municipalityLookup;
        _onSaved = onSaved;
        _onCancel = onCancel;
        _originalDto = original;

        AllMunicipalities = municipalityLookup.All;

        if (original is not null)
        {
            // A type value not found among the options falls back to the first option instead of
            // leaving the selection null.
            AddressType = AddressTypeOption.All.FirstOrDefault(o => o.Value == original.Type)
                          ?? AddressTypeOption.All[0];
            Street = original.Street;
            StreetNumber = original.StreetNumber;
            // SelectedCity is still null here, so the city change handler leaves it alone, and the
            // province comes from the original rather than from a lookup.
            City = original.City;
            Province = original.Province;
            PostalCode = original.PostalCode;
            Country = original.Country;
        }
    }

    partial void OnCityChanged(string value)
    {
        // The comparison ignores case. With "Roma" selected, typing "roma" keeps the selection,
        // while "Rom" clears it. Province keeps its last value because the selection handler
        // ignores null.
        if (SelectedCity is not null &&
            !string.Equals(SelectedCity.Nome, value, System.StringComparison.OrdinalIgnoreCase))
        {
            SelectedCity = null;
        }
    }

    partial void OnSelectedCityChanged(MunicipalityEntry? value)
    {
        // Clearing the selection leaves Province as it is, so a province picked earlier or typed
        // by hand survives.
        if (value is null) return;
        Province = value.Provincia;
    }

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        ErrorMessage = null;

        // Only street, city and postal code are required. A blank street number or province
        // passes, and the country starts as "IT".
        if (string.IsNullOrWhiteSpace(Street) ||
            string.IsNullOrWhiteSpace(City) ||
            string.IsNullOrWhiteSpace(PostalCode))
        {
            ErrorMessage = "Via, città e CAP sono obbligatori.";
            return;
        }

        IsSaving = true;
        try
        {
            // Editing is done as remove-then-add. A failed removal returns before anything is
            // added, so the stored address is left as it was.
            if (_originalDto is not null)
            {
                var removeRes = await _sender.Send(
                    new RemoveAddressCommand(
                        _customerId,
                        _originalDto.Type,
                        _originalDto.Street,
                        _originalDto.StreetNumber,
                        _originalDto.City,
                        _originalDto.Province,
                        _originalDto.PostalCode,
                        _originalDto.Country),
                    ct);
                if (removeRes.IsError)
                {
                    ErrorMessage = removeRes.FirstError.Description;
                    return;
                }
            }

            try
            {
                // The new values are trimmed, while the removal above sends the original values
                // exactly as they were loaded.
                var addRes = await _sender.Send(
                    new AddAddressCommand(
                        _customerId,
                        AddressType.Value,
                        Street.Trim(),
                        StreetNumber.Trim(),
                        City.Trim(),
                        Province.Trim(),
                        PostalCode.Trim(),
                        Country.Trim()),
                    ct);

                if (addRes.IsError)
                {
                    // The original has already been removed at this point, so it is added back
                    // before the add's error is shown.
                    if (_originalDto is not null)
                    {
                        await RestoreOriginalAsync();
                    }
                    ErrorMessage = addRes.FirstError.Description;
                    return;
                }
            }
            catch (OperationCanceledException) when (_originalDto is not null)
            {
                // Only cancellation is caught, and only when editing. The original is put back and
                // the cancellation is rethrown to the caller.
                await RestoreOriginalAsync();
                throw;
            }

            // The saved callback runs only after the add returned without an error.
            await _onSaved();
        }
        finally
        {
            // Runs on every exit, including the early returns for command errors and a rethrown
            // cancellation, so the form never stays in the saving state.
            IsSaving = false;
        }
    }

    private async Task RestoreOriginalAsync()
    {
        // CancellationToken.None lets the original be put back even after the save's token was
        // cancelled. The result of this add is not inspected.
        await _sender.Send(
            new AddAddressCommand(
                _customerId,
                _originalDto!.Type,
                _originalDto.Street,
                _originalDto.StreetNumber,
                _originalDto.City,
                _originalDto.Province,
                _originalDto.PostalCode,
                _originalDto.Country),
            CancellationToken.None);
    }
}
