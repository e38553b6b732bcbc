/*
 * Loads the Tessera Sanitaria connection settings when constructed and saves edits back as an
 * update command, both through the sender. Loading starts in the constructor without being
 * awaited, so the fields fill in once the query finishes, and IsLoading covers that span. A failed
 * query keeps the defaults and shows the error. Save is enabled only while username, password and
 * PIN are non-blank and no save is running. Each save clears both messages and then sets the one
 * that matches the result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.TesseraSanitaria.Commands.UpdateTesseraSanitariaSettings;
using Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.TesseraSanitaria;

public partial class TesseraSanitariaSettingsViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private bool _isTest = true;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string _username = string.Empty;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string _password = string.Empty;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string _pinCode = string.Empty;
    /// <summary>
    /// Not part of CanSave, so it may stay blank; a blank value is sent as null.
    /// </summary>
    [ObservableProperty] private string _opzionaleEntratel = string.Empty;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private bool _isBusy;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private string? _successMessage;

    public TesseraSanitariaSettingsViewModel(ISender sender)
    {
        _sender = sender;
        // The constructor returns before the query completes, and the view can bind while the
        // defaults are still in place.
        _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetTesseraSanitariaSettingsQuery());
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }
            // Each assignment raises a change notification, and for the required fields it also
            // re-checks SaveCommand.
            IsTest = result.Value.IsTest;
            Username = result.Value.Username;
            Password = result.Value.Password;
            PinCode = result.Value.PinCode;
            // A null from the query becomes empty text, so the bound field always holds a string.
            OpzionaleEntratel = result.Value.OpzionaleEntratel ?? string.Empty;
        }
        finally
        {
            // This runs even when the query fails or throws, so the loading state never sticks.
            IsLoading = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        IsBusy = true;
        ErrorMessage = null;
        SuccessMessage = null;
        try
        {
            // A whitespace-only optional value such as "  " is sent as null instead of as spaces.
            var result = await _sender.Send(new UpdateTesseraSanitariaSettingsCommand(
                IsTest,
                Username,
                Password,
                PinCode,
                string.IsNullOrWhiteSpace(OpzionaleEntratel) ? null : OpzionaleEntratel));

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            SuccessMessage = "Impostazioni salvate.";
        }
        finally
        {
            // Clearing IsBusy in finally re-enables Save through its notification, even if Send
            // throws.
            IsBusy = false;
        }
    }

    /// <summary>
    /// A PinCode of "  " counts as blank, so it keeps Save disabled just as an empty PIN would.
    /// </summary>
    private bool CanSave() =>
        !IsBusy
        && !string.IsNullOrWhiteSpace(Username)
        && !string.IsNullOrWhiteSpace(Password)
        && !string.IsNullOrWhiteSpace(PinCode);
}
