/*
 * Backs a form for adding a bank account. SaveAsync checks the IBAN, sends an
 * AddBankAccountCommand through the injected sender and passes the resulting CompanyDto to
 * onSaved, while Cancel only calls onCancel. IsSaving and ErrorMessage expose the form's status to
 * the view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.DTOs;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public partial class AddBankAccountFormViewModel(
    ISender sender,
    Func<CompanyDto, Task> onSaved,
    Action onCancel) : ViewModelBase
{
    [ObservableProperty] private string _iban = string.Empty;
    [ObservableProperty] private string _bankName = string.Empty;
    [ObservableProperty] private string _accountHolder = string.Empty;
    [ObservableProperty] private string _bic = string.Empty;
    [ObservableProperty] private bool _isSaving;
    [ObservableProperty] private string? _errorMessage;

    [RelayCommand]
    private void Cancel() => onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        // Only the IBAN is required; a blank or whitespace-only IBAN stops here without sending
        // anything.
        if (string.IsNullOrWhiteSpace(Iban))
        {
            ErrorMessage = "L'IBAN è obbligatorio.";
            return;
        }

        ErrorMessage = null;
        IsSaving = true;
        try
        {
            // Blank optional fields are sent as null and the others are trimmed, e.g. a BankName
            // of "  " becomes null and " X " becomes "X".
            var result = await sender.Send(new AddBankAccountCommand(
                Iban.Trim(),
                string.IsNullOrWhiteSpace(BankName)      ? null : BankName.Trim(),
                string.IsNullOrWhiteSpace(AccountHolder) ? null : AccountHolder.Trim(),
                string.IsNullOrWhiteSpace(Bic)           ? null : Bic.Trim()), ct);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await onSaved(result.Value);
        }
        finally
        {
            // Runs after success, after an error result and after an exception, so IsSaving is
            // always reset.
            IsSaving = false;
        }
    }
}
