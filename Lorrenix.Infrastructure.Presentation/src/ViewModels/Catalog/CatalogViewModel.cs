/*
 * Drives the catalog screen, which has a category list, the products of the selected category, and
 * one optional create/edit form for each kind. Categories load at construction, and selecting the
 * first one starts a product load through the selection-change hook. Each form is a child view
 * model built with two callbacks. On save, the callback clears the form property and reloads the
 * affected list. On cancel, it only clears the form. Archive commands send a command and reload
 * only on success, and product loads whose category is no longer selected are discarded.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Categories.Commands.ArchiveCategory;
using Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories;
using Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct;
using Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;

public partial class CatalogViewModel : ViewModelBase
{
    private readonly ISender _sender;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedCategory))]
    private CategoryDto? _selectedCategory;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedProduct))]
    private ProductDto? _selectedProduct;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCategoryForm))]
    private CategoryFormViewModel? _categoryForm;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowProductForm))]
    private ProductFormViewModel? _productForm;

    public ObservableCollection<CategoryDto> Categories { get; } = [];
    public ObservableCollection<ProductDto> Products { get; } = [];

    public bool HasSelectedCategory => SelectedCategory is not null;
    public bool HasSelectedProduct => SelectedProduct is not null;
    public bool ShowCategoryForm => CategoryForm is not null;
    public bool ShowProductForm => ProductForm is not null;

    public CatalogViewModel(ISender sender)
    {
        _sender = sender;
        // A constructor cannot await, so the load task is discarded and the lists fill once the
        // query returns.
        _ = LoadCategoriesAsync();
    }

    // --- Categorie ---

    [RelayCommand]
    private void NewCategory() => CategoryForm = new CategoryFormViewModel(_sender, null,
        onSaved: async () => { CategoryForm = null; await LoadCategoriesAsync(); },
        onCancel: () => CategoryForm = null);

    [RelayCommand]
    private void EditCategory()
    {
        if (SelectedCategory is null) return;
        // Passing the selected DTO prefills the form and puts it in update mode rather than create
        // mode.
        CategoryForm = new CategoryFormViewModel(_sender, SelectedCategory,
            onSaved: async () => { CategoryForm = null; await LoadCategoriesAsync(); },
            onCancel: () => CategoryForm = null);
    }

    [RelayCommand]
    private async Task ArchiveCategoryAsync(CancellationToken ct)
    {
        if (SelectedCategory is null) return;
        var result = await _sender.Send(new ArchiveCategoryCommand(SelectedCategory.Id), ct);
        // On error the lists are left unchanged and no message is set.
        if (!result.IsError) await LoadCategoriesAsync(ct);
    }

    // --- Prodotti ---

    [RelayCommand]
    private void NewProduct()
    {
        if (SelectedCategory is null) return;
        // The new product defaults to the selected category, and the form receives the live
        // Categories collection as its choices.
        ProductForm = new ProductFormViewModel(_sender, null, SelectedCategory.Id, Categories,
            onSaved: async () =>
            {
                ProductForm = null;
                // Selection is checked again at save time because it may have changed or been
                // cleared while the form was open; the reload uses the category selected then.
                if (SelectedCategory is not null) await LoadProductsAsync(SelectedCategory.Id);
            },
            onCancel: () => ProductForm = null);
    }

    [RelayCommand]
    private void EditProduct()
    {
        if (SelectedProduct is null) return;
        // Editing starts from the product's own CategoryId, not from the selected category.
        ProductForm = new ProductFormViewModel(_sender, SelectedProduct, SelectedProduct.CategoryId, Categories,
            onSaved: async () =>
            {
                ProductForm = null;
                if (SelectedCategory is not null) await LoadProductsAsync(SelectedCategory.Id);
            },
            onCancel: () => ProductForm = null);
    }

    [RelayCommand]
    private async Task ArchiveProductAsync(CancellationToken ct)
    {
        if (SelectedProduct is null) return;
        var result = await _sender.Send(new ArchiveProductCommand(SelectedProduct.Id), ct);
        if (!result.IsError && SelectedCategory is not null) await LoadProductsAsync(SelectedCategory.Id, ct);
    }

    // --- Load ---

    partial void OnSelectedCategoryChanged(CategoryDto? value)
    {
        // Clearing first means products of the previous category never stay visible while the new
        // ones load. Setting the value to null also empties the list.
        Products.Clear();
        SelectedProduct = null;
        if (value is not null)
            _ = LoadProductsAsync(value.Id);
    }

    [RelayCommand]
    private async Task LoadAsync(CancellationToken ct) => await LoadCategoriesAsync(ct);

    /// <summary>
    /// Shared by the constructor, the Load command and the save and archive callbacks. Assigning
    /// SelectedCategory at the end triggers the product load for the first category, or clears
    /// products when the list is empty.
    /// </summary>
    private async Task LoadCategoriesAsync(CancellationToken ct = default)
    {
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var result = await _sender.Send(new GetAllCategoriesQuery(), ct);
            // The list is cleared before the error check, so a failed query leaves it empty beside
            // the error message.
            Categories.Clear();
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
            foreach (var c in result.Value) Categories.Add(c);
            SelectedCategory = Categories.FirstOrDefault();
        }
        finally
        {
            // Runs even when the query throws or is cancelled, so the loading flag never stays
            // set.
            IsLoading = false;
        }
    }

    private async Task LoadProductsAsync(Guid categoryId, CancellationToken ct = default)
    {
        var result = await _sender.Send(new GetProductsByCategoryQuery(categoryId), ct);
        // Discards late replies. If the user selects category A and then B, a reply for A arriving
        // after the switch returns here because the selected Id is now B.
        if (SelectedCategory?.Id != categoryId) return;
        Products.Clear();
        if (result.IsError) return;
        foreach (var p in result.Value) Products.Add(p);
    }
}
