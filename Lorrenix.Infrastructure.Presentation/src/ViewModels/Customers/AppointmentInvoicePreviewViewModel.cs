/*
 * Builds an invoice from a customer's appointments. On construction it loads product data and
 * makes one editable line per appointment. On confirm it creates the invoice, sets its customer,
 * adds the lines and flips the regularized flag of appointments not yet regularized. Each confirm
 * step goes through ISender and stops at the first error, showing that error's description in
 * ErrorMessage. The owner gets the new invoice id through onCreated, or is told of a cancel
 * through onCancel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Application.Catalog;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class AppointmentInvoicePreviewViewModel : ObservableObject
{
    private readonly ISender _sender;
    private readonly string _companyId;
    private readonly CustomerDto _customer;
    /// <summary>
    /// These are the appointments to bill, in the order their lines appear, and also the ones
    /// toggled to regularized on confirm.
    /// </summary>
    private readonly IReadOnlyList<AppointmentDto> _appointments;
    private readonly Action<string> _onCreated;
    private readonly Action _onCancel;

    [ObservableProperty]
    private bool _isLoadingProducts;

    [ObservableProperty]
    private bool _isBusy;

    [ObservableProperty]
    private string? _errorMessage;

    public ObservableCollection<AppointmentInvoiceLineViewModel> Lines { get; } = new();

    /// <summary>
    /// Sums unit prices alone because each line is sent with quantity 1, and VAT is not added.
    /// </summary>
    public decimal Total => Lines.Sum(l => l.UnitPrice);

    public AppointmentInvoicePreviewViewModel(
        ISender sender,
        string companyId,
        CustomerDto customer,
        IReadOnlyList<AppointmentDto> appointments,
        Action<string> onCreated,
        Action onCancel)
    {
        _sender = sender;
        _companyId = companyId;
        _customer = customer;
        _appointments = appointments;
        _onCreated = onCreated;
        _onCancel = onCancel;

        // Started without awaiting, so the constructor returns before Lines is filled, and
        // IsLoadingProducts stays true until the loop ends.
        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        IsLoadingProducts = true;
        try
        {
            // A set, so appointments that share a product give one lookup entry.
            var productIds = _appointments
                .Where(a => a.ProductId.HasValue)
                .Select(a => a.ProductId!.Value)
                .ToHashSet();

            var products = new Dictionary<Guid, ProductDto>();

            if (productIds.Count > 0)
            {
                // Runs one search with an empty term and keeps only products whose id an
                // appointment uses. On an error the dictionary stays empty, and every line takes
                // the fallback branch below.
                var productsResult = await _sender.Send(new SearchProductsQuery(string.Empty));
                if (!productsResult.IsError)
                    products = productsResult.Value
                        .Where(p => productIds.Contains(p.Id))
                        .ToDictionary(p => p.Id);
            }

            foreach (var appointment in _appointments)
            {
                // The start date, in local time and dd/MM/yy form, is appended to every line's
                // description.
                var dateSuffix = $" - Appuntamento del {appointment.Start.LocalDateTime:dd/MM/yy}";
                AppointmentInvoiceLineViewModel line;

                if (appointment.ProductId.HasValue && products.TryGetValue(appointment.ProductId.Value, out var product))
                {
                    line = new AppointmentInvoiceLineViewModel(
                        appointment.Id,
                        product.Name + dateSuffix,
                        product.DefaultUnitPrice,
                        product.VatRate,
                        isFromProduct: true,
                        vatNatureCode: product.VatNature);
                }
                else
                {
                    // Without a matching product the line gets price 0 and rate 0, so
                    // IsVatNatureRequired is true and the user must pick a nature before confirm
                    // passes.
                    var name = string.IsNullOrWhiteSpace(appointment.ProductName)
                        ? string.Empty
                        : appointment.ProductName;

                    line = new AppointmentInvoiceLineViewModel(
                        appointment.Id,
                        name + dateSuffix,
                        0m,
                        0m,
                        isFromProduct: false);
                }

                // Any property change on a line, not only the price, raises Total so that bound
                // totals refresh.
                line.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Total));
                Lines.Add(line);
            }
        }
        finally
        {
            IsLoadingProducts = false;
        }
    }

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private async Task ConfirmAsync()
    {
        ErrorMessage = null;
        IsBusy = true;
        try
        {
            // Checked before any command is sent, so a missing nature creates nothing.
            var zeroRateMissingNature = Lines.FirstOrDefault(l => l.IsVatNatureRequired && l.SelectedVatNature is null);
            if (zeroRateMissingNature is not null)
            {
                ErrorMessage = "Con aliquota 0% la Natura IVA è obbligatoria per tutte le righe.";
                return;
            }

            // The invoice is created first because every later command needs its id.
            var createResult = await _sender.Send(new CreateInvoiceCommand(
                _companyId,
                _customer.Id,
                "Invoice",
                null,
                DateOnly.FromDateTime(DateTime.Today),
                "EUR"));

            if (createResult.IsError)
            {
                ErrorMessage = createResult.FirstError.Description;
                return;
            }

            var invoiceId = createResult.Value.Id;

            // The customer's name and data go on the draft as the new-invoice form puts a customer
            // picked from the address book. Putting them there drops the link, which is made again.
            var form = new CreateInvoiceFormViewModel(_sender, _companyId, _ => Task.CompletedTask, () => { })
            {
                // A customer with no display name is shown by its id.
                SelectedCustomer = new CustomerPickerItem(_customer.Id, _customer.DisplayName ?? _customer.Id, _customer)
            };
            var customerResult = await _sender.Send(form.TemporaryCustomerCommand(invoiceId));
            // The link is sent only after the customer data succeeded, and an error from either
            // one ends up in ErrorMessage.
            if (!customerResult.IsError)
                customerResult = await _sender.Send(new LinkInvoiceCustomerIdCommand(invoiceId, _customer.Id));
            if (customerResult.IsError)
            {
                ErrorMessage = customerResult.FirstError.Description;
                return;
            }

            // Line numbers start at 1 and follow the order of Lines, and each line is sent with
            // quantity 1. A failed line stops the loop, and the invoice and the earlier lines stay
            // created.
            for (int i = 0; i < Lines.Count; i++)
            {
                var vm = Lines[i];
                var lineResult = await _sender.Send(new AddInvoiceLineCommand(
                    invoiceId,
                    i + 1,
                    vm.Description,
                    1m,
                    vm.UnitPrice,
                    vm.SelectedVatRate.Rate,
                    vm.SelectedVatNature?.Code));
                if (lineResult.IsError)
                {
                    ErrorMessage = lineResult.FirstError.Description;
                    return;
                }
            }

            // Only appointments not yet regularized are toggled, so each one ends regularized. The
            // results of these sends are not checked.
            foreach (var appointment in _appointments.Where(a => !a.IsRegularized))
            {
                await _sender.Send(new ToggleAppointmentRegularizedCommand(appointment.Id));
            }

            // Reached only after the invoice, the customer and every line were sent without error.
            _onCreated(invoiceId);
        }
        finally
        {
            // Runs on every exit, including validation and error returns, so the busy state is
            // always cleared.
            IsBusy = false;
        }
    }
}
