/*
 * Holds the state of a form that adds one line to an invoice, and sends it as an
 * AddInvoiceLineCommand through the sender. When the ProductCatalog module is enabled, a picker
 * can fill the fields from a catalog product. Opening the picker loads the categories and selects
 * the first one, whose change hook loads that category's products. Typing search text instead runs
 * a product search, and both paths refill PickerProducts. Saving checks the description and VAT
 * nature, sends the command and awaits the onSaved callback on success, while Cancel only calls
 * onCancel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories;
using Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Domain.Modules;
using Synaptrix;
using System.Collections.ObjectModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class AddInvoiceLineFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IModuleRegistry _modules;
    private readonly string _invoiceId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;

    /// <summary>
    /// Evaluated on every read from the module registry, and ShowProductPanel combines it with
    /// IsProductPickerOpen.
    /// </summary>
    public bool IsProductPickerVisible => _modules.IsEnabled(LorrenixModule.ProductCatalog);

    [ObservableProperty] private int _lineNumber;
    [ObservableProperty] private string _lineDescription = string.Empty;
    [ObservableProperty] private decimal _quantity = 1;
    [ObservableProperty] private decimal _unitPrice;
    /// <summary>
    /// The default is the 22% entry, and First throws if Rates holds no such entry.
    /// </summary>
    [ObservableProperty] private VatRateOption _selectedVatRate = ItalianVatConstants.Rates.First(r => r.Rate == 22m);
    [ObservableProperty] private VatNatureOption? _selectedVatNature;
    [ObservableProperty] private string? _unitOfMeasure;
    [ObservableProperty] private decimal? _discountPercent;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isSaving;

    // ─────────────────────────────────────────────────────────────────────
    // Selettore prodotto da catalogo
    // ─────────────────────────────────────────────────────────────────────

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowProductPanel))]
    private bool _isProductPickerOpen;

    /// <summary>
    /// Change notification comes only through IsProductPickerOpen's NotifyPropertyChangedFor
    /// attribute.
    /// </summary>
    public bool ShowProductPanel => IsProductPickerVisible && IsProductPickerOpen;

    [ObservableProperty] private CategoryDto? _pickerSelectedCategory;

    partial void OnPickerSelectedCategoryChanged(CategoryDto? value)
    {
        // A null selection sends no query and leaves PickerProducts as it was.
        if (value is null) return;
        // Started without awaiting because partial change hooks return void, so the products
        // arrive when the query completes.
        _ = LoadPickerProductsAsync(value.Id, CancellationToken.None);
    }

    public ObservableCollection<CategoryDto> PickerCategories { get; } = new();
    public ObservableCollection<ProductDto> PickerProducts { get; } = new();

    [ObservableProperty]
    private string _pickerSearchText = string.Empty;

    partial void OnPickerSearchTextChanged(string value)
    {
        // Empty or whitespace text sends no search, so the last loaded products stay in the list.
        if (string.IsNullOrWhiteSpace(value))
            return;

        _ = SearchPickerProductsAsync(value, CancellationToken.None);
    }

    private async Task LoadPickerProductsAsync(Guid categoryId, CancellationToken ct)
    {
        var result = await _sender.Send(new GetProductsByCategoryQuery(categoryId), ct);
        // The list is cleared before the error check, so a failed query leaves the picker empty.
        PickerProducts.Clear();
        if (result.IsError) return;
        foreach (var p in result.Value) PickerProducts.Add(p);
    }

    private async Task SearchPickerProductsAsync(string query, CancellationToken ct)
    {
        var result = await _sender.Send(new SearchProductsQuery(query), ct);
        PickerProducts.Clear();
        if (result.IsError) return;
        foreach (var p in result.Value) PickerProducts.Add(p);
    }

    [RelayCommand]
    private async Task OpenProductPickerAsync(CancellationToken ct)
    {
        PickerCategories.Clear();
        PickerProducts.Clear();
        // The empty value makes the search-text hook return without querying.
        PickerSearchText = string.Empty;

        var catResult = await _sender.Send(new GetAllCategoriesQuery(), ct);
        if (!catResult.IsError)
        {
            foreach (var c in catResult.Value) PickerCategories.Add(c);
            // Setting this fires OnPickerSelectedCategoryChanged, which loads the first category's
            // products, and no categories gives null and loads nothing; if the category query
            // fails, the picker still opens with empty lists.
            PickerSelectedCategory = PickerCategories.FirstOrDefault();
        }

        IsProductPickerOpen = true;
    }

    [RelayCommand]
    private void CloseProductPicker()
    {
        IsProductPickerOpen = false;
    }

    [RelayCommand]
    private void SelectProduct(ProductDto product)
    {
        LineDescription = product.Name;

        // A product without a unit keeps the unit already typed.
        if (!string.IsNullOrWhiteSpace(product.UnitOfMeasure))
            UnitOfMeasure = product.UnitOfMeasure;

        UnitPrice = product.DefaultUnitPrice;

        // An unmatched product rate, for example 7, falls back to 22%.
        var vatRate = ItalianVatConstants.Rates.FirstOrDefault(r => r.Rate == product.VatRate)
                   ?? ItalianVatConstants.Rates.First(r => r.Rate == 22m);
        // This runs OnSelectedVatRateChanged, which clears the nature for nonzero rates, so the
        // nature must be set after the rate.
        SelectedVatRate = vatRate;

        if (product.VatNature is not null)
            SelectedVatNature = ItalianVatConstants.Natures.FirstOrDefault(n => n.Code == product.VatNature);

        if (product.DefaultDiscountPercent.HasValue)
            DiscountPercent = product.DefaultDiscountPercent;

        IsProductPickerOpen = false;
    }

    public IReadOnlyList<VatRateOption> VatRateOptions => ItalianVatConstants.Rates;
    public IReadOnlyList<VatNatureOption> VatNatureOptions => ItalianVatConstants.Natures;

    /// <summary>
    /// Only a 0% rate needs a nature code.
    /// </summary>
    public bool IsVatNatureRequired => SelectedVatRate.Rate == 0m;

    public AddInvoiceLineFormViewModel(
        ISender sender,
        IModuleRegistry modules,
        string invoiceId,
        int lineNumber,
        Func<Task> onSaved,
        Action onCancel)
    {
        _sender = sender;
        _modules = modules;
        _invoiceId = invoiceId;
        // Written to the backing field, so no change notification fires during construction.
        _lineNumber = lineNumber;
        _onSaved = onSaved;
        _onCancel = onCancel;
    }

    partial void OnSelectedVatRateChanged(VatRateOption value)
    {
        // Nonzero rates drop the nature, while a 0% rate keeps the nature already chosen.
        if (value.Rate != 0m)
            SelectedVatNature = null;
        OnPropertyChanged(nameof(IsVatNatureRequired));
    }

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct)
    {
        ErrorMessage = null;

        if (string.IsNullOrWhiteSpace(LineDescription))
        {
            ErrorMessage = "La descrizione è obbligatoria.";
            return;
        }

        // For example, a 0% rate with no nature stops here before any command is sent.
        if (IsVatNatureRequired && SelectedVatNature is null)
        {
            ErrorMessage = "Con aliquota 0% la Natura IVA è obbligatoria.";
            return;
        }

        // Stays true through the send and the onSaved callback, and finally resets it even when
        // either throws.
        IsSaving = true;
        try
        {
            var result = await _sender.Send(
                new AddInvoiceLineCommand(
                    _invoiceId,
                    LineNumber,
                    LineDescription.Trim(),
                    Quantity,
                    UnitPrice,
                    SelectedVatRate.Rate,
                    SelectedVatNature?.Code,
                    NullIfEmpty(UnitOfMeasure),
                    DiscountPercent),
                ct);

            if (result.IsError)
            {
                // Only the first error is shown.
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await _onSaved();
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Trims the value, and whitespace-only input becomes null.
    /// </summary>
    private static string? NullIfEmpty(string? v) =>
        string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}
