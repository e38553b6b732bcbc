/*
 * Drives a customer list screen: it loads all customers through the sender into an observable
 * collection, offers a filtered view grouped by letter, and loads a detail view model when a
 * customer is selected. Picking a list entry sets the selected customer, which starts a detail
 * query. A reply for a customer that is no longer selected is dropped. Creating a customer swaps
 * in a form whose save callback reloads the list and selects the new entry. The optional services
 * given to the constructor are passed on unchanged to each detail view model.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Customers;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class CustomerListItemViewModel : ViewModelBase
{
    public string Id { get; }
    public CustomerType Type { get; }
    public bool IsSupplier { get; }
    public string? FiscalCode { get; }
    public string? VatNumber { get; }

    public CustomerListItemViewModel(CustomerDto dto)
    {
        Id = dto.Id;
        Type = dto.Type;
        IsSupplier = dto.IsSupplier;
        // Falls back to the id when the DTO has no display name, so the entry still has text to
        // show, sort and group by.
        _displayName = dto.DisplayName ?? dto.Id;
        FiscalCode = dto.BillingInfo?.FiscalCode;
        VatNumber = dto.BillingInfo?.VatNumber;
    }

    [ObservableProperty]
    private string _displayName;
}
public sealed record CustomerIndexHeader(char Letter);

public partial class CustomersViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    private readonly IMunicipalityLookup _municipalityLookup;
    private readonly IModuleRegistry? _modules;
    private readonly string? _companyId;
    private readonly string? _cloudCompanyId;
    private readonly ISignatureCreditsProvider? _creditsProvider;
    private readonly IStorageProviderAccessor? _storageAccessor;
    private readonly Lorrenix.Application.Privacy.IPrivacyPolicyPdfGenerator? _pdfGenerator;
    private readonly Action<string>? _onNavigateToInvoice;

    /// <summary>
    /// Rebuilt on every read. It keeps customers whose display name (culture-aware) or fiscal code
    /// or VAT number (ordinal) contains the search text, ignoring case, and sorts them by display
    /// name. It then inserts a CustomerIndexHeader before each new first letter. Example: "alfa",
    /// "Beta", "bravo" yield A, alfa, B, Beta, bravo.
    /// </summary>
    public IEnumerable<object> IndexedFilteredCustomers
    {
        get
        {
            var items = new List<object>();
            char? lastLetter = null;
            var filtered = Customers
                .Where(c => string.IsNullOrWhiteSpace(SearchText)
                    || c.DisplayName.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase)
                    || (c.FiscalCode?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false)
                    || (c.VatNumber?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false))
                .OrderBy(c => c.DisplayName, StringComparer.CurrentCultureIgnoreCase);

            foreach (var item in filtered)
            {
                // Upper-casing lets "Beta" and "bravo" share one B header, and an empty name is
                // grouped under '#'.
                var firstChar = string.IsNullOrEmpty(item.DisplayName) ? '#' : char.ToUpper(item.DisplayName[0]);
                if (firstChar != lastLetter)
                {
                    items.Add(new CustomerIndexHeader(firstChar));
                    lastLetter = firstChar;
                }
                items.Add(item);
            }
            return items;
        }
    }

    public ObservableCollection<CustomerListItemViewModel> Customers { get; } = [];

    [ObservableProperty]
    private string _searchText = string.Empty;

    public CustomersViewModel(
        ISender sender,
        IDialogService dialog,
        IMunicipalityLookup municipalityLookup,
        IModuleRegistry? modules = null,
        string? companyId = null,
        Action<string>? onNavigateToInvoice = null,
        string? cloudCompanyId = null,
        ISignatureCreditsProvider? creditsProvider = null,
        IStorageProviderAccessor? storageAccessor = null,
        Lorrenix.Application.Privacy.IPrivacyPolicyPdfGenerator? pdfGenerator = null)
    {
        _sender = sender;
        _dialog = dialog;
        _municipalityLookup = municipalityLookup;
        _modules = modules;
        _companyId = companyId;
        _onNavigateToInvoice = onNavigateToInvoice;
        _cloudCompanyId = cloudCompanyId;
        _creditsProvider = creditsProvider;
        _storageAccessor = storageAccessor;
        _pdfGenerator = pdfGenerator;

        // Not awaited, so the constructor returns while the query runs and IsLoading marks the
        // pending state.
        LoadAsync(CancellationToken.None);
    }

    [ObservableProperty]
    private object? _selectedListEntry;

    /// <summary>
    /// The grouped list is computed rather than stored, so its change must be raised by hand
    /// whenever the search text changes.
    /// </summary>
    partial void OnSearchTextChanged(string value) => OnPropertyChanged(nameof(IndexedFilteredCustomers));

    /// <summary>
    /// Headers can be picked in the list but are not customers, so picking one resets the selection
    /// to null. That reset re-enters this handler with null, which matches neither branch and
    /// leaves SelectedCustomer unchanged.
    /// </summary>
    partial void OnSelectedListEntryChanged(object? value)
    {
        if (value is CustomerListItemViewModel customer)
            SelectedCustomer = customer;
        else if (value is CustomerIndexHeader)
            SelectedListEntry = null;
    }

    [ObservableProperty]
    private CustomerListItemViewModel? _selectedCustomer;

    [ObservableProperty]
    private CustomerDetailViewModel? _customerDetail;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private bool _isCreatingCustomer;

    [ObservableProperty]
    private CreateCustomerFormViewModel? _createForm;

    [RelayCommand]
    private void NewCustomer()
    {
        // Both callbacks close the form. On save the list is reloaded before the lookup, so the
        // new id is present when the customer is reselected.
        CreateForm = new CreateCustomerFormViewModel(
            _sender,
            _municipalityLookup,
            onSaved: async (newId) =>
            {
                IsCreatingCustomer = false;
                CreateForm = null;
                await LoadAsync(CancellationToken.None);
                // Select the newly created customer
                var created = Customers.FirstOrDefault(c => c.Id == newId);
                if (created is not null) SelectedCustomer = created;
            },
            onCancel: () =>
            {
                IsCreatingCustomer = false;
                CreateForm = null;
            });
        IsCreatingCustomer = true;
    }

    partial void OnSelectedCustomerChanged(CustomerListItemViewModel? value)
    {
        if (value is null)
        {
            CustomerDetail = null;
            return;
        }
        // Not awaited. LoadDetailAsync itself drops replies for a customer that is no longer
        // selected.
        _ = LoadDetailAsync(value.Id, CancellationToken.None);
    }

    [RelayCommand]
    private async Task LoadAsync(CancellationToken ct)
    {
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetAllCustomersQuery(), ct);
            // On failure the current list is kept and only the first error's description is shown.
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

            Customers.Clear();
            foreach (var dto in result.Value)
                Customers.Add(new CustomerListItemViewModel(dto));
            // Changes to Customers alone do not refresh the grouped view, so it is raised
            // explicitly after the list is filled again.
            OnPropertyChanged(nameof(IndexedFilteredCustomers));
        }
        finally { IsLoading = false; }
    }

    private async Task LoadDetailAsync(string id, CancellationToken ct)
    {
        ErrorMessage = null;
        var result = await _sender.Send(new GetCustomerByIdQuery(id), ct);
        // Guards against out-of-order replies. If the user picked another customer or cleared the
        // selection while this query ran, the result is dropped, so an older detail never
        // overwrites a newer one.
        if (SelectedCustomer?.Id != id) return;
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

        // A new detail view model is built for each selection and given every service received by
        // the constructor.
        var detail = new CustomerDetailViewModel(_sender, _dialog, _municipalityLookup, _modules, _companyId, _onNavigateToInvoice, _cloudCompanyId, _creditsProvider, _storageAccessor, _pdfGenerator);
        detail.LoadFrom(result.Value);
        CustomerDetail = detail;
    }
}
