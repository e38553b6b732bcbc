/*
 * View model for a product create/edit form that sends a create or update command through an
 * `ISender` and reports the outcome through caller-supplied callbacks. The constructor picks the
 * mode: a non-null `editProduct` fills the fields and keeps its `Id`, otherwise the default
 * category and the 22% rate are preselected. `SaveAsync` checks the category, builds the matching
 * command from the bound fields, and shows the first error or calls `_onSaved`. `IsSaving` and
 * `ErrorMessage` carry the save state to the view.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Products.Commands.CreateProduct;
using Lorrenix.Application.Catalog.Products.Commands.UpdateProduct;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;

/// <summary>
/// Form create/edit articolo.
/// </summary>
public partial class ProductFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Null means create mode; its presence picks the update command in `SaveAsync` and the title
    /// in `Title`.
    /// </summary>
    private readonly Guid? _editId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;

    public string Title => _editId.HasValue ? "Modifica prodotto" : "Nuovo prodotto";
    public ObservableCollection<CategoryDto> Categories { get; }


    [ObservableProperty] private CategoryDto? _selectedCategory;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _description = string.Empty;
    [ObservableProperty] private string _unitOfMeasure = string.Empty;
    [ObservableProperty] private decimal _defaultUnitPrice;
    [ObservableProperty] private string _currency = "EUR";
    /// <summary>
    /// Changing the rate also raises change notification for `RequiresVatNature`, so the view can
    /// show or hide the nature picker.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(RequiresVatNature))]
    private VatRateOption? _selectedVatRate;
    [ObservableProperty] private VatNatureOption? _selectedVatNature;
    [ObservableProperty] private decimal? _defaultDiscountPercent;
    [ObservableProperty] private string _internalCode = string.Empty;
    [ObservableProperty] private bool _isSaving;
    [ObservableProperty] private string? _errorMessage;

    /// <summary>True se VAT = 0% e va scelta natura.</summary>
    public bool RequiresVatNature => SelectedVatRate?.Rate == 0m;

    /// <summary>VAT aliquote fisse IT.</summary>
    public IReadOnlyList<VatRateOption> VatRates { get; } = ItalianVatConstants.Rates;

    /// <summary>Natura enum fissi IT.</summary>
    public IReadOnlyList<VatNatureOption> VatNatures { get; } = ItalianVatConstants.Natures;

    public ProductFormViewModel(
        ISender sender,
        ProductDto? editProduct,
        Guid defaultCategoryId,
        IEnumerable<CategoryDto> categories,
        Func<Task> onSaved,
        Action onCancel)
    {
        _sender = sender;
        _onSaved = onSaved;
        _onCancel = onCancel;
        Categories = new ObservableCollection<CategoryDto>(categories);

        if (editProduct is not null)
        {
            // Backing fields are set directly, bypassing the generated setters and their change
            // notifications.
            _editId = editProduct.Id;
            _name = editProduct.Name;
            _description = editProduct.Description;
            _unitOfMeasure = editProduct.UnitOfMeasure ?? string.Empty;
            _defaultUnitPrice = editProduct.DefaultUnitPrice;
            _currency = editProduct.Currency;
            // If the stored rate is not in `VatRates`, this stays null and a save then sends 22.
            _selectedVatRate = VatRates.FirstOrDefault(r => r.Rate == editProduct.VatRate);
            // The nature is matched by `Code`; an unknown code leaves it null.
            _selectedVatNature = editProduct.VatNature is not null
                ? VatNatures.FirstOrDefault(n => n.Code == editProduct.VatNature)
                : null;
            _defaultDiscountPercent = editProduct.DefaultDiscountPercent;
            _internalCode = editProduct.InternalCode ?? string.Empty;
            _selectedCategory = Categories.FirstOrDefault(c => c.Id == editProduct.CategoryId);
        }
        else
        {
            _selectedCategory = Categories.FirstOrDefault(c => c.Id == defaultCategoryId);
            // New products start at the 22% rate if that option exists.
            _selectedVatRate = VatRates.FirstOrDefault(r => r.Rate == 22m);
        }
    }

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        // `IsSaving` is reset in `finally`, so it clears on validation failure, command error,
        // cancellation or exception.
        IsSaving = true;
        ErrorMessage = null;
        try
        {
            // Only the category is checked here; other validation comes back as a command error.
            if (SelectedCategory is null)
            {
                ErrorMessage = "Seleziona una categoria.";
                return;
            }

            // The nature is sent only for a 0% rate. For example, a nature picked under 0% and
            // then a switch to 10% sends null.
            var natureCode = RequiresVatNature ? SelectedVatNature?.Code : null;

            if (_editId.HasValue)
            {
                var result = await _sender.Send(new UpdateProductCommand(
                    _editId.Value, SelectedCategory.Id, Name, Description,
                    string.IsNullOrWhiteSpace(UnitOfMeasure) ? null : UnitOfMeasure,
                    DefaultUnitPrice, Currency,
                    SelectedVatRate?.Rate ?? 22m, natureCode,
                    DefaultDiscountPercent,
                    string.IsNullOrWhiteSpace(InternalCode) ? null : InternalCode), ct);
                // On error only the first error's description is shown, and `_onSaved` is not
                // called, so the form stays open.
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            }
            else
            {
                var result = await _sender.Send(new CreateProductCommand(
                    SelectedCategory.Id, Name, Description,
                    string.IsNullOrWhiteSpace(UnitOfMeasure) ? null : UnitOfMeasure,
                    DefaultUnitPrice, Currency,
                    SelectedVatRate?.Rate ?? 22m, natureCode,
                    DefaultDiscountPercent,
                    string.IsNullOrWhiteSpace(InternalCode) ? null : InternalCode), ct);
                if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            }

            // Runs only after a successful create or update.
            await _onSaved();
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Delegates to the caller's cancel action without changing any form state.
    /// </summary>
    [RelayCommand]
    private void Cancel() => _onCancel();
}
