/*
 * Lets an operator pick themselves from the active operators and log in with a PIN. LoadAsync
 * fills Operators and preselects the entry when exactly one exists. LoginAsync sends the selected
 * id and PIN, then raises ChangePinRequired with the typed PIN or LoginSucceeded, depending on the
 * result's MustChangePin flag. Errors from either call land in ErrorMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Operators;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.Operators.Queries.GetActiveOperators;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Operators;

public sealed partial class OperatorLoginViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty] private string _errorMessage;
    [ObservableProperty] private bool _isBusy;

    /// <summary>
    /// Has no attribute for LoginCommand; the OnPinChanged partial method below refreshes the
    /// command instead.
    /// </summary>
    [ObservableProperty]
    private string _pin = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private OperatorListItemDto _selectedOperator;

    public ObservableCollection<OperatorListItemDto> Operators { get; } = new();

    /// <summary>
    /// Raised when login succeeds AND the operator can proceed to the app.
    /// Signature: (operator).
    /// </summary>
    public event Action<OperatorDto> LoginSucceeded;

    /// <summary>
    /// Raised when login succeeds but a PIN change is required.
    /// Signature: (operator, currentPin).
    /// </summary>
    public event Action<OperatorDto, string> ChangePinRequired;

    public OperatorLoginViewModel(ISender sender)
    {
        _sender = sender;
    }

    public async Task LoadAsync(CancellationToken ct = default)
    {
        ErrorMessage = null;
        IsBusy = true;
        try
        {
            var result = await _sender.Send(new GetActiveOperatorsQuery(), ct);
            // Cleared before the error check, so a failed reload leaves an empty list rather than
            // stale entries.
            Operators.Clear();

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            foreach (var op in result.Value)
                Operators.Add(op);

            // With a single operator the user only needs to type a PIN; with zero or several,
            // nothing is selected.
            if (Operators.Count == 1)
                SelectedOperator = Operators[0];
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Generated by ObservableProperty and called on every Pin change, so Login enables as soon as
    /// the length threshold is crossed.
    /// </summary>
    partial void OnPinChanged(string value) => LoginCommand.NotifyCanExecuteChanged();

    /// <summary>
    /// Resetting Pin and the error means a PIN typed for one operator is never submitted for
    /// another.
    /// </summary>
    [RelayCommand]
    private void SelectOperator(OperatorListItemDto op)
    {
        SelectedOperator = op;
        Pin = string.Empty;
        ErrorMessage = null;
    }

    /// <summary>
    /// Only length is enforced here: with MinLength 4, "123" keeps Login disabled and "1234"
    /// enables it; whether the PIN is digits only is left to the command.
    /// </summary>
    private bool CanLogin =>
        SelectedOperator is not null &&
        !string.IsNullOrEmpty(Pin) &&
        Pin.Length >= PinPolicy.MinLength &&
        !IsBusy;

    [RelayCommand(CanExecute = nameof(CanLogin))]
    private async Task LoginAsync(CancellationToken ct)
    {
        // Guards direct calls to the method, since CanExecute only protects the command path.
        if (SelectedOperator is null) return;

        ErrorMessage = null;
        IsBusy = true;

        var pin = Pin; // snapshot before any async gap

        try
        {
            var result = await _sender.Send(
                new LoginOperatorCommand(SelectedOperator.Id, pin), ct);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                // Forces re-entry after a failure, and through OnPinChanged this disables Login
                // again.
                Pin = string.Empty;
                return;
            }

            var loginResult = result.Value;

            if (loginResult.MustChangePin)
            {
                // Hands over the snapshot that was actually sent, so the change-PIN step receives
                // the PIN that was just accepted.
                ChangePinRequired?.Invoke(loginResult.Operator, pin);
                return;
            }

            LoginSucceeded?.Invoke(loginResult.Operator);
        }
        finally
        {
            // Reset in finally so an exception or cancellation from Send still releases the busy
            // state.
            IsBusy = false;
        }
    }
}
