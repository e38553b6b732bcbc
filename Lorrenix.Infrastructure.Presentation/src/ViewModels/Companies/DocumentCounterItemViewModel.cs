/*
 * Wraps one per-year document numbering counter for display and inline editing. The constructor
 * copies the year, type and last number from the DTO and builds a readable label. StartEdit seeds
 * the text field from LastNumber. SaveEditAsync validates that text, sends a
 * SetDocumentCounterCommand through ISender, and only on success updates LastNumber, leaves edit
 * mode and awaits the owner's onSaved callback. CancelEdit leaves edit mode without touching
 * LastNumber.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Domain.Invoices;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Companies;

public partial class DocumentCounterItemViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Awaited only after a successful save; what it does is decided by whoever creates the item.
    /// </summary>
    private readonly Func<Task> _onSaved;

    public int Year         { get; }
    public string DocumentType      { get; }
    public string DocumentTypeLabel { get; }

    [ObservableProperty] private int _lastNumber;
    [ObservableProperty] private bool   _isEditing;
    [ObservableProperty] private string _editLastNumber = "0";
    [ObservableProperty] private bool   _isSaving;
    [ObservableProperty] private string? _errorMessage;

    public DocumentCounterItemViewModel(
        DocumentCounterDto dto,
        ISender sender,
        Func<Task> onSaved)
    {
        _sender   = sender;
        _onSaved  = onSaved;
        Year         = dto.Year;
        DocumentType = dto.DocumentType;
        // Matches the DTO string against InvoiceType names (numeric strings also parse); an
        // unrecognised type falls back to the raw string as its label.
        DocumentTypeLabel = Enum.TryParse<InvoiceType>(dto.DocumentType, out var t)
            ? Localize(t)
            : dto.DocumentType;
        LastNumber = dto.LastNumber;
    }

    [RelayCommand]
    private void StartEdit()
    {
        // Re-seeding from LastNumber on every start discards text left over from an earlier
        // cancelled edit.
        EditLastNumber = LastNumber.ToString();
        ErrorMessage   = null;
        IsEditing      = true;
    }

    [RelayCommand]
    private void CancelEdit() => IsEditing = false;

    [RelayCommand]
    private async Task SaveEditAsync(CancellationToken ct)
    {
        // Rejects non-integer text and negatives, e.g. "12a" or "-1": the message is shown and no
        // command is sent.
        if (!int.TryParse(EditLastNumber, out var n) || n < 0)
        {
            ErrorMessage = "Inserire un numero intero valido (≥ 0).";
            return;
        }

        // Set before the await; the finally block resets it whether Send returns an error,
        // succeeds or throws.
        IsSaving     = true;
        ErrorMessage = null;

        try
        {
            var result = await _sender.Send(
                new SetDocumentCounterCommand(Year, DocumentType, n), ct);

            if (result.IsError)
            {
                // Only the first error's description is shown, and edit mode stays open so the
                // value can be corrected and saved again.
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // The local value changes only after the command succeeds, and before onSaved runs.
            LastNumber = n;
            IsEditing  = false;
            await _onSaved();
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Known InvoiceType values get an Italian label with their TD code; any other value shows its
    /// enum name.
    /// </summary>
    private static string Localize(InvoiceType t) => t switch
    {
        InvoiceType.Invoice                    => "Fattura (TD01)",
        InvoiceType.InvoiceDeposit             => "Acconto su fattura (TD02)",
        InvoiceType.FeeDeposit                 => "Acconto su parcella (TD03)",
        InvoiceType.CreditNote                 => "Nota di credito (TD04)",
        InvoiceType.DebitNote                  => "Nota di debito (TD05)",
        InvoiceType.Fee                        => "Parcella (TD06)",
        InvoiceType.SimplifiedInvoice          => "Fattura semplificata (TD07)",
        InvoiceType.SimplifiedCreditNote       => "Nota di credito semplificata (TD08)",
        _                                      => t.ToString()
    };
}
