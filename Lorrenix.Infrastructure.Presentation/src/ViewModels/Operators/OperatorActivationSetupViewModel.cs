/*
 * Drives the setup that turns on the operators module. The user enters an administrator PIN twice,
 * and ActivateAsync checks length, digits and equality locally before sending the activation
 * command. Success raises Activated, while Cancel raises Cancelled without sending anything.
 * IsBusy disables both commands while the command runs, so the user can neither resubmit nor
 * cancel mid-request.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Operators;

public partial class OperatorActivationSetupViewModel : ViewModelBase
{
    private readonly ISender _sender;

    /// <summary>
    /// Notifies both commands, so each toggle re-evaluates CanActivate and CanCancel.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    private bool _isBusy;

    public event Action Activated;
    public event Action Cancelled;

    public string PinHint => $"Il PIN dell'amministratore deve essere di almeno {PinPolicy.MinLength} cifre numeriche.";

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _adminPin = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ActivateCommand))]
    private string _confirmPin = string.Empty;

    [ObservableProperty]
    private string _errorMessage;

    public OperatorActivationSetupViewModel(ISender sender)
    {
        _sender = sender;
    }

    [RelayCommand(CanExecute = nameof(CanActivate))]
    private async Task ActivateAsync()
    {
        ErrorMessage = null;

        // Checks run in order (length, then digits, then equality), so only the first failing
        // rule's message is shown; a PIN shorter than MinLength reports length even if it also
        // contains letters.
        if (AdminPin.Length < PinPolicy.MinLength)
        {
            ErrorMessage = $"Il PIN deve essere di almeno {PinPolicy.MinLength} cifre.";
            return;
        }

        if (!PinPolicy.IsDigitsOnly(AdminPin))
        {
            ErrorMessage = "Il PIN può contenere solo cifre.";
            return;
        }

        // Reached only after AdminPin itself passes both rules, so a mismatch is reported last.
        if (AdminPin != ConfirmPin)
        {
            ErrorMessage = "I due PIN non coincidono.";
            return;
        }

        IsBusy = true;
        try
        {
            // No cancellation token is passed, so once sent the activation runs to completion.
            var result = await _sender.Send(new ActivateOperatorsModuleCommand(AdminPin));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            Activated?.Invoke();
        }
        finally
        {
            // Re-enables both commands whatever the outcome, including an exception from Send.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Requires only non-empty fields; the real rules live in ActivateAsync so the user gets a
    /// message instead of a silently disabled button.
    /// </summary>
    private bool CanActivate()
        => !IsBusy && !string.IsNullOrEmpty(AdminPin) && !string.IsNullOrEmpty(ConfirmPin);

    /// <summary>
    /// Esce dalla schermata di configurazione SENZA attivare il modulo.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel() => Cancelled?.Invoke();

    private bool CanCancel() => !IsBusy;
}
