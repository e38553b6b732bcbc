/*
 * Collects a new PIN twice for one operator and, when both entries match, sends a change-PIN
 * command carrying the operator id, the PIN supplied at construction and the new PIN. The operator
 * and current PIN are fixed for the life of the view model. A failed command shows its first error
 * description, and success raises PinChanged so the host can move on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Operators;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Application.Operators.Commands.ChangeOperatorPin;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Operators;

public sealed partial class ChangePinViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly OperatorDto _operator;
    /// <summary>
    /// Supplied by the caller and forwarded unchanged in the command, so it must be the PIN the
    /// operator currently holds.
    /// </summary>
    private readonly string _currentPin;
    private readonly bool _isAdmin;

    [ObservableProperty] private string _errorMessage;
    [ObservableProperty] private bool _isBusy;

    public string OperatorName => _operator.Name;

    public string PinHint => _isAdmin
        ? $"Il PIN deve essere di almeno {PinPolicy.MinLength} cifre numeriche."
        : $"Il PIN deve essere di almeno {PinPolicy.MinLength} cifre numeriche.";

    public event Action<OperatorDto> PinChanged;

    public ChangePinViewModel(ISender sender, OperatorDto op, string currentPin)
    {
        _sender     = sender;
        _operator   = op;
        _currentPin = currentPin;
        _isAdmin    = op.IsAdmin;
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _newPin = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _confirmPin = string.Empty;

    /// <summary>
    /// Only emptiness is checked here, so mismatched entries still enable Confirm and reach
    /// ConfirmAsync, which reports the mismatch.
    /// </summary>
    private bool CanConfirm =>
        !string.IsNullOrEmpty(NewPin) && !string.IsNullOrEmpty(ConfirmPin) && !IsBusy;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync(CancellationToken ct)
    {
        // Clearing first means a message from an earlier attempt never survives a new one.
        ErrorMessage = null;

        if (NewPin != ConfirmPin)
        {
            ErrorMessage = "I due PIN inseriti non coincidono.";
            return;
        }

        // Set only after the local mismatch check, so a mismatch never flips the busy state.
        IsBusy = true;
        try
        {
            var result = await _sender.Send(
                new ChangeOperatorPinCommand(_operator.Id, _currentPin, NewPin), ct);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // Raises the DTO captured at construction, not data from the command result.
            PinChanged?.Invoke(_operator);
        }
        finally
        {
            // Runs on success, error return, or an exception such as cancellation through ct, so
            // the view never stays stuck busy.
            IsBusy = false;
        }
    }
}
