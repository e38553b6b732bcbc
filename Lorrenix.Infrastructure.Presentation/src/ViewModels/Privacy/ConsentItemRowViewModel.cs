/*
 * Drives one consent item row in the admin panel, showing read-only values from an immutable DTO
 * and an inline edit form. StartEdit copies the DTO into the edit fields, and the save, delete and
 * toggle commands send requests through the ISender. A failed request shows the first error's
 * description. A successful one asks the parent tab to reload, since the row never changes its own
 * DTO.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Privacy.Commands.DeleteConsentItem;
using Lorrenix.Application.Privacy.Commands.SetConsentItemActive;
using Lorrenix.Application.Privacy.Commands.UpdateConsentItem;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Synaptrix;
using System;
using System.Threading.Tasks;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

/// <summary>
/// Rappresenta una voce di consenso all'interno del pannello admin.
/// Espone lo stato di visualizzazione, editing e le relative commands.
/// </summary>
public partial class ConsentItemRowViewModel : ViewModelBase
{
    /// <summary>
    /// Each successful change calls the parent's LoadAsync, so fresh data comes from that reload
    /// rather than from this row.
    /// </summary>
    private readonly ConsentDefinitionTabViewModel _parent;
    private readonly ISender _sender;

    /// <summary>DTO originale; immutato — usato per popolare l'edit form.</summary>
    public ConsentItemDto Dto { get; }

    /// <summary>
    /// These forward to Dto, so they keep the values loaded at construction until the parent
    /// reloads.
    /// </summary>
    public Guid Id                                        => Dto.Id;
    public ConsentTreatmentCategory Category              => Dto.Category;
    public string Title                                   => Dto.Title;
    public string Description                             => Dto.Description;
    public bool IsMandatory                               => Dto.IsMandatory;
    public bool IsActive                                  => Dto.IsActive;
    public int DisplayOrder                               => Dto.DisplayOrder;

    // ── Stato di edit ─────────────────────────────────────────────────────────

    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isEditing;
    [ObservableProperty] private ConsentTreatmentCategory _editCategory;
    [ObservableProperty] private string _editTitle = string.Empty;
    [ObservableProperty] private string _editDescription = string.Empty;
    [ObservableProperty] private bool _editIsMandatory;

    /// <summary>
    /// Every value of the enum, exposed so the edit form can offer the category choices.
    /// </summary>
    public Array Categories { get; } = Enum.GetValues<ConsentTreatmentCategory>();

    // ── Costruttore ───────────────────────────────────────────────────────────

    public ConsentItemRowViewModel(ConsentItemDto dto, ConsentDefinitionTabViewModel parent, ISender sender)
    {
        Dto = dto;
        _parent = parent;
        _sender = sender;
    }

    // ── Commands ──────────────────────────────────────────────────────────────

    [RelayCommand]
    private void StartEdit()
    {
        // Seeds the edit fields from the current DTO and clears any old error, so each edit starts
        // from the stored values.
        EditCategory    = Dto.Category;
        EditTitle       = Dto.Title;
        EditDescription = Dto.Description;
        EditIsMandatory = Dto.IsMandatory;
        ErrorMessage    = null;
        IsEditing       = true;
    }

    /// <summary>
    /// Only hides the form; the edit fields are left as they are, but the next StartEdit overwrites
    /// them.
    /// </summary>
    [RelayCommand]
    private void CancelEdit() => IsEditing = false;

    [RelayCommand]
    private async Task SaveEditAsync()
    {
        ErrorMessage = null;

        // Title and description are trimmed; DisplayOrder is passed back from the DTO unchanged,
        // so an edit keeps the item's position.
        var result = await _sender.Send(new UpdateConsentItemCommand(
            Id, EditCategory, EditTitle.Trim(), EditDescription.Trim(), EditIsMandatory, DisplayOrder));

        if (result.IsError)
        {
            // IsEditing stays true on failure, so the user can correct the input and save again.
            ErrorMessage = result.FirstError.Description;
            return;
        }

        IsEditing = false;
        await _parent.LoadAsync();
    }

    [RelayCommand]
    private async Task DeleteAsync()
    {
        ErrorMessage = null;

        var result = await _sender.Send(new DeleteConsentItemCommand(Id));
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        // The row keeps showing the item until the parent's reload finishes.
        await _parent.LoadAsync();
    }

    [RelayCommand]
    private async Task ToggleActiveAsync()
    {
        ErrorMessage = null;

        // Sends the opposite of the loaded flag, so an active item is sent false and an inactive
        // item is sent true.
        var result = await _sender.Send(new SetConsentItemActiveCommand(Id, !IsActive));
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        await _parent.LoadAsync();
    }
}
