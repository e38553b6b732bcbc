/*
 * Edits one category in create or update mode, depending on whether a DTO was passed to the
 * constructor. Saving sends an update or create command, shows the first error on failure, and on
 * success invokes the parent's onSaved callback. Cancel only invokes onCancel, so the form never
 * closes itself and the parent decides what happens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Categories.Commands.CreateCategory;
using Lorrenix.Application.Catalog.Categories.Commands.UpdateCategory;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;

public partial class CategoryFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Null selects create mode; it is set only in the constructor, so the mode never changes.
    /// </summary>
    private readonly Guid? _editId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    private string _description = string.Empty;

    [ObservableProperty]
    private int _sortOrder;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private string? _errorMessage;

    public string Title => _editId is null ? "Nuova categoria" : "Modifica categoria";

    public CategoryFormViewModel(ISender sender, CategoryDto? editCategory, Func<Task> onSaved, Action onCancel)
    {
        _sender = sender;
        _onSaved = onSaved;
        _onCancel = onCancel;

        if (editCategory is not null)
        {
            _editId = editCategory.Id;
            // Backing fields are assigned directly, so no change notifications fire during
            // construction.
            _name = editCategory.Name;
            // A null description becomes empty so the bound text is never null.
            _description = editCategory.Description ?? string.Empty;
            _sortOrder = editCategory.SortOrder;
        }
    }

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        IsSaving = true;
        ErrorMessage = null;

        try
        {
            if (_editId is not null)
            {
                var result = await _sender.Send(
                    new UpdateCategoryCommand(_editId.Value, Name, Description, SortOrder), ct);
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            }
            else
            {
                var result = await _sender.Send(new CreateCategoryCommand(Name, Description, SortOrder), ct);
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            }

            // Reached only when the command succeeded; the parent's callback may drop this form
            // instance.
            await _onSaved();
        }
        finally
        {
            // Runs on error, exception or cancellation alike, so the saving flag is always
            // cleared.
            IsSaving = false;
        }
    }

    [RelayCommand]
    private void Cancel() => _onCancel();
}
