using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

/// <summary>
/// Voce della lista email/telefono nel modale di selezione firma consenso.
/// </summary>
public sealed record ContactOption(string Label, string Value, bool IsEmail);

/// <summary>
/// ViewModel per il dialog "Seleziona contatto per firma":
/// mostra le email e i cellulari del paziente, con i contatti primari in testa.
/// </summary>
public partial class SelectSignatureContactDialogViewModel : ObservableObject
{
    private readonly System.Action<string, string> _onConfirmed;
    private readonly System.Action _onCancelled;

    public IReadOnlyList<ContactOption> Options { get; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private ContactOption? _selectedContact;

    /// <param name="contacts">Contatti del paziente.</param>
    /// <param name="onConfirmed">Callback invocato con (EmailRecipient, PhoneRecipient) — l'altro è null.</param>
    /// <param name="onCancelled">Callback invocato alla cancellazione.</param>
    public SelectSignatureContactDialogViewModel(
        IReadOnlyList<ContactDto> contacts,
        System.Action<string, string> onConfirmed,
        System.Action onCancelled)
    {
        _onConfirmed = onConfirmed;
        _onCancelled = onCancelled;

        // Only email and mobile contacts are offered. Sorting on the bool puts primary ones first,
        // and the stable sort keeps the incoming order within each group.
        Options = [.. contacts
            .Where(c => c.Type == ContactType.Email || c.Type == ContactType.Mobile)
            .OrderByDescending(c => c.IsPrimary)
            .Select(c => new ContactOption(
                Label: c.Type == ContactType.Email
                    ? $"Email: {c.Value}"
                    : $"Cellulare: {c.Value}",
                Value: c.Value,
                IsEmail: c.Type == ContactType.Email))];

        // Preselects a primary contact when there is one. With no email or mobile this stays null
        // and Confirm stays disabled.
        SelectedContact = Options.FirstOrDefault();
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // Guards direct calls that skip CanConfirm.
        if (SelectedContact is null) return;
        var email = SelectedContact.IsEmail ? SelectedContact.Value : null;
        var phone = SelectedContact.IsEmail ? null : SelectedContact.Value;
        // Exactly one argument carries the value and the other is passed as null, whatever the
        // declared types say.
        _onConfirmed(email!, phone!);
    }

    private bool CanConfirm() => SelectedContact is not null;

    [RelayCommand]
    private void Cancel() => _onCancelled();
}
