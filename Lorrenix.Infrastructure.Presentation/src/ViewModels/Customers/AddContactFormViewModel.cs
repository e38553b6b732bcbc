/*
 * Drives a form that creates a customer contact, or edits an existing one by removing the original
 * and adding the replacement through the sender. A local flag records that the original has been
 * removed but not yet replaced. The finally block re-adds the original whenever that flag is still
 * set, whether the add returned an error, threw, or was cancelled.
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
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class AddContactFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly string _customerId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;
    private readonly ContactDto? _originalDto;

    public IReadOnlyList<ContactTypeOption> ContactTypes { get; } = ContactTypeOption.All;

    public bool IsEditing => _originalDto is not null;

    public string FormTitle => IsEditing ? "Modifica contatto" : "Nuovo contatto";

    [ObservableProperty]
    private ContactTypeOption _contactType = ContactTypeOption.All[0];

    [ObservableProperty]
    private string _value = string.Empty;

    [ObservableProperty]
    private bool _isPrimary;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isSaving;

    public AddContactFormViewModel(
        ISender sender,
        string customerId,
        Func<Task> onSaved,
        Action onCancel,
        ContactDto? original = null)
    {
        _sender = sender;
        _customerId = customerId;
        _onSaved = onSaved;
        _onCancel = onCancel;
        _originalDto = original;

        if (original is not null)
        {
            // An unknown contact type falls back to the first option.
            ContactType = ContactTypeOption.All.FirstOrDefault(o => o.Value == original.Type)
                          ?? ContactTypeOption.All[0];
            Value = original.Value;
            IsPrimary = original.IsPrimary;
        }
    }

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        ErrorMessage = null;

        // Only the value is required. Whitespace-only input is rejected here, and accepted input
        // is trimmed before sending.
        if (string.IsNullOrWhiteSpace(Value))
        {
            ErrorMessage = "Il valore del contatto è obbligatorio.";
            return;
        }

        IsSaving = true;
        var restoreOriginal = false;
        try
        {
            if (_originalDto is not null)
            {
                var removeRes = await _sender.Send(
                    new RemoveContactCommand(_customerId, _originalDto.Type, _originalDto.Value), ct);
                // The flag is still false, so a failed removal returns without any restore
                // attempt.
                if (removeRes.IsError)
                {
                    ErrorMessage = removeRes.FirstError.Description;
                    return;
                }
                // From here the original is gone from the customer, so every exit until the add
                // succeeds must restore it.
                restoreOriginal = true;
            }

            var addRes = await _sender.Send(
                new AddContactCommand(_customerId, ContactType.Value, Value.Trim(), IsPrimary), ct);

            // Returning with the flag still true makes the finally block put the original back
            // after this message is set.
            if (addRes.IsError)
            {
                ErrorMessage = addRes.FirstError.Description;
                return;
            }

            // Cleared before the saved callback, so an exception from the callback does not re-add
            // the original next to the new contact.
            restoreOriginal = false;
            await _onSaved();
        }
        finally
        {
            // The removed original is put back when the replacement was not added.
            if (restoreOriginal && _originalDto is not null)
            {
                // CancellationToken.None keeps the restore running even when the save's token has
                // been cancelled.
                await _sender.Send(
                    new AddContactCommand(_customerId, _originalDto.Type, _originalDto.Value, _originalDto.IsPrimary),
                    CancellationToken.None);
            }

            // Cleared last, after any restore has finished.
            IsSaving = false;
        }
    }
}
