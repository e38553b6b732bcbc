/*
 * Backs a dialog that sets a new PIN for one operator without asking for the current PIN. The user
 * types the PIN twice. Confirm checks that the entries match, sends a ChangeOperatorPinCommand
 * through the sender and raises Confirmed on success. Cancel raises Cancelled. The class only
 * raises these events and leaves the dialog's closing to their handlers.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Operators;

using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Operators.Commands.ChangeOperatorPin;
using Synaptrix;

public partial class ResetPinDialogViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly Guid _operatorId;
    private readonly bool _isTargetAdmin;

    public string OperatorName { get; }

    /// <summary>
    /// The hint text differs for admin targets. PIN length is not checked anywhere in this class.
    /// </summary>
    public string PinHint => _isTargetAdmin
        ? $"Il PIN dell'amministratore deve essere di almeno {4} cifre."
        : $"Il PIN deve avere tra {4} e {16} cifre.";

    /// <summary>
    /// Every edit re-evaluates whether Confirm can run.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _newPin = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _confirmPin = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>
    /// While a request is in flight, both Confirm and Cancel are disabled, so the dialog cannot be
    /// dismissed mid-change.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    [NotifyCanExecuteChangedFor(nameof(CancelCommand))]
    private bool _isBusy;

    public event Action? Confirmed;
    public event Action? Cancelled;

    public ResetPinDialogViewModel(
        ISender sender,
        Guid operatorId,
        string operatorName,
        bool isTargetAdmin)
    {
        _sender = sender;
        _operatorId = operatorId;
        _isTargetAdmin = isTargetAdmin;
        OperatorName = operatorName;
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        ErrorMessage = null;

        // A mismatch is caught locally, before the busy flag is set and without sending anything.
        if (NewPin != ConfirmPin)
        {
            ErrorMessage = "I due PIN non coincidono.";
            return;
        }

        IsBusy = true;

        try
        {
            // CurrentPin is null, so only the operator id and the new PIN are sent.
            var command = new ChangeOperatorPinCommand(
                OperatorId: _operatorId,
                CurrentPin: null,
                NewPin: NewPin);

            var result = await _sender.Send(command);

            // On failure the dialog stays open showing the first error, and Confirmed is not
            // raised.
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            Confirmed?.Invoke();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Empty entries keep Confirm disabled. Equality is checked only when Confirm runs, so
    /// mismatched PINs still enable the button.
    /// </summary>
    private bool CanConfirm()
        => !IsBusy && !string.IsNullOrEmpty(NewPin) && !string.IsNullOrEmpty(ConfirmPin);

    [RelayCommand(CanExecute = nameof(CanCancel))]
    private void Cancel() => Cancelled?.Invoke();

    private bool CanCancel() => !IsBusy;
}
