/*
 * Drives the new-invoice form: header fields and a customer block that is either filled from the
 * address book or typed in, then turned into a chain of commands sent through the injected sender.
 * Picking a customer only copies its data into the Temp* fields, so the invoice always takes its
 * customer from those fields and is created with no customer id. Saving creates the invoice, sets
 * the temporary customer, optionally registers and links a new customer, optionally records a
 * payment, then applies the company's default stamp, withholding and rivalsa settings. The first
 * checked command that fails stops the chain and shows its description in ErrorMessage.
 * LoadCustomersAsync must be called to fill the picker.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Companies.DTOs;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// ViewModel del form di inserimento di una nuova fattura: header completo
/// (numero, data, valuta, tipo, pagamento) con cliente scelto da rubrica o
/// inserito "a mano", oltre all'opzione di registrarlo al volo.
///
/// L'esito viene notificato al chiamante tramite i callback <c>onSaved</c>/<c>onCancel</c>.
/// </summary>
public partial class CreateInvoiceFormViewModel : ViewModelBase
{
    private readonly ISender _sender;
    /// <summary>
    /// Called with the new invoice id once saving has got through; _onCancel is called as is by the
    /// Cancel command.
    /// </summary>
    private readonly Func<string, Task> _onSaved;
    private readonly Action _onCancel;
    /// <summary>
    /// Passed as the owning company of every invoice this form creates.
    /// </summary>
    private readonly string _companyId;

    public CreateInvoiceFormViewModel(ISender sender, string companyId, Func<string, Task> onSaved, Action onCancel)
    {
        _sender = sender;
        _companyId = companyId;
        _onSaved = onSaved;
        _onCancel = onCancel;
        // The InvoiceTypes initializer runs before this body, so its first entry (TD01) already
        // exists; setting the field directly raises no change notification.
        _invoiceType = InvoiceTypes[0];
    }

    /// <summary>
    /// Same option list as PaymentRowViewModel.AllMethods, exposed here for binding.
    /// </summary>
    public IReadOnlyList<PaymentMethodOption> PaymentMethods => PaymentRowViewModel.AllMethods;

    [ObservableProperty] private string _number = string.Empty;
    [ObservableProperty] private DateOnly _issueDate = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Editable text of the date; IssueDate follows it only when the text parses (see
    /// OnIssueDateTextChanged).
    /// </summary>
    [ObservableProperty] private string _issueDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
    [ObservableProperty] private string _currency = "EUR";
    public ObservableCollection<CustomerPickerItem> Customers { get; } = [];
    [ObservableProperty] private string _customerSearchText = string.Empty;
    [ObservableProperty] private CustomerPickerItem? _selectedCustomer;
    [ObservableProperty] private bool _isCompany;

    [ObservableProperty] private InvoiceTypeOption _invoiceType;
    /// <summary>
    /// Code is the value put in CreateInvoiceCommand; the second string is only the label shown.
    /// </summary>
    public IReadOnlyList<InvoiceTypeOption> InvoiceTypes { get; } =
    [
        new("Invoice", "TD01 — Fattura"),
        new("CreditNote", "TD04 — Nota di credito"),
        new("Fee", "TD06 — Parcella"),
        new("SelfBilledReverseCharge", "TD16 — Integrazione reverse charge interno"),
        new("SelfBilledForeignService", "TD17 — Integrazione/autofattura servizi estero"),
        new("SelfBilledRegularization", "TD20 — Autofattura per regolarizzazione"),
    ];

    /// <summary>
    /// Customer data as it will be written on the invoice, whether copied from a picked customer or
    /// typed by hand; TempCountryCode is not changed by picking a customer.
    /// </summary>
    [ObservableProperty] private string _tempCountryCode = "IT";
    [ObservableProperty] private string? _tempVatId;
    [ObservableProperty] private string? _tempFiscalCode;
    [ObservableProperty] private string? _tempCompanyName;
    [ObservableProperty] private string? _tempFirstName;
    [ObservableProperty] private string? _tempLastName;
    [ObservableProperty] private string _tempStreet = string.Empty;
    [ObservableProperty] private string? _tempStreetNumber;
    [ObservableProperty] private string _tempPostalCode = string.Empty;
    [ObservableProperty] private string _tempCity = string.Empty;
    [ObservableProperty] private string? _tempProvince;
    [ObservableProperty] private string _tempAddressCountry = "IT";
    [ObservableProperty] private string? _tempEmail;
    [ObservableProperty] private string? _tempSdiCode;
    [ObservableProperty] private string? _tempPecAddress;

    partial void OnIssueDateTextChanged(string value)
    {
        // Text that does not parse leaves IssueDate at its last valid value, so a half-typed date
        // does not reset it.
        if (DateOnly.TryParseExact(value, "dd/MM/yyyy", out var parsed))
            IssueDate = parsed;
    }

    partial void OnSelectedCustomerChanged(CustomerPickerItem? value)
    {
        // Clearing the selection keeps whatever the Temp fields already hold.
        if (value is null) return;
        var dto = value.Dto;

        IsCompany = dto.Type == Domain.Customers.CustomerType.Company;
        TempFirstName = dto.PersonName?.FirstName;
        TempLastName = dto.PersonName?.LastName;
        TempCompanyName = dto.CompanyName;
        TempFiscalCode = dto.BillingInfo?.FiscalCode;
        TempVatId = dto.BillingInfo?.VatNumber;
        // Prefers a Billing address, then the first address of any type; with none, the text
        // fields become empty and the country falls back to "IT".
        var billingAddr = dto.Addresses.FirstOrDefault(a => a.Type == Domain.Customers.ValueObjects.AddressType.Billing)
                          ?? dto.Addresses.FirstOrDefault();
        TempStreet = billingAddr?.Street ?? string.Empty;
        TempStreetNumber = billingAddr?.StreetNumber;
        TempPostalCode = billingAddr?.PostalCode ?? string.Empty;
        TempCity = billingAddr?.City ?? string.Empty;
        TempProvince = billingAddr?.Province;
        TempAddressCountry = billingAddr?.Country ?? "IT";
        // Prefers the primary email, then any email contact; with no email contact TempEmail
        // becomes null.
        var email = dto.Contacts.FirstOrDefault(c => c.Type == Domain.Customers.ValueObjects.ContactType.Email && c.IsPrimary)?.Value
                    ?? dto.Contacts.FirstOrDefault(c => c.Type == Domain.Customers.ValueObjects.ContactType.Email)?.Value;
        TempEmail = email;
        TempSdiCode = dto.BillingInfo?.SdiCode;
        TempPecAddress = dto.BillingInfo?.PecAddress;
    }

    public async Task LoadCustomersAsync(CancellationToken ct)
    {
        var result = await _sender.Send(new GetAllCustomersQuery(), ct);
        // On error the current list is kept as it is rather than cleared.
        if (result.IsError) return;
        Customers.Clear();
        foreach (var dto in result.Value)
            Customers.Add(new CustomerPickerItem(dto.Id, dto.DisplayName ?? dto.Id, dto));
    }

    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isSaving;

    // ── Pagamento ───────────────────────────────────────────────────────────
    [ObservableProperty] private bool _isAlreadyPaid;
    /// <summary>
    /// Default method code; it is only sent when IsAlreadyPaid is set.
    /// </summary>
    [ObservableProperty] private string _paidMethodCode = "Cash";
    [ObservableProperty] private string _paidDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
    [ObservableProperty] private string? _paidDetails;
    [ObservableProperty] private string? _paidCashRegister;

    [RelayCommand]
    private void Cancel() => _onCancel();

    [RelayCommand]
    private Task SaveAsync(CancellationToken ct) => CreateAsync(registerCustomer: false, ct);

    [RelayCommand]
    private Task SaveAndRegisterAsync(CancellationToken ct) => CreateAsync(registerCustomer: true, ct);

    // ── Creazione ───────────────────────────────────────────────────────────

    private async Task CreateAsync(bool registerCustomer, CancellationToken ct)
    {
        ErrorMessage = null;
        // IsSaving stays true for the whole chain and is reset in the finally block, even if a
        // send throws.
        IsSaving = true;

        try
        {
            // CustomerId is null because the customer goes on as temporary data in the next step;
            // a blank number is sent as null instead of an empty string.
            var command = new CreateInvoiceCommand(
                _companyId,
                CustomerId: null,
                InvoiceType.Code,
                string.IsNullOrWhiteSpace(Number) ? null : Number.Trim(),
                IssueDate,
                Currency.Trim());
            var result = await _sender.Send(command, ct);
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            var invoiceId = result.Value.Id;

            // Runs after creation because the command needs the new invoice id.
            var customerResult = await _sender.Send(TemporaryCustomerCommand(invoiceId), ct);
            if (customerResult.IsError)
            {
                ErrorMessage = customerResult.FirstError.Description;
                return;
            }

            if (registerCustomer)
            {
                var registeredCustomerId = await RegisterCustomerAsync(ct);
                // RegisterCustomerAsync has already set ErrorMessage when it returns null, so the
                // chain just stops here without linking.
                if (registeredCustomerId is null) return;

                var linkResult = await _sender.Send(new LinkInvoiceCustomerIdCommand(invoiceId, registeredCustomerId), ct);
                if (linkResult.IsError)
                {
                    ErrorMessage = linkResult.FirstError.Description;
                    return;
                }
            }

            if (IsAlreadyPaid)
            {
                // An unparsable paid-date text falls back to today; the same date is used as both
                // due date and paid date.
                var paidDate = DateOnly.TryParseExact(PaidDateText, "dd/MM/yyyy", out var parsedPaidDate)
                    ? parsedPaidDate
                    : DateOnly.FromDateTime(DateTime.Today);
                var paymentCommand = new AddInvoicePaymentCommand(
                    invoiceId,
                    PaidMethodCode,
                    Amount: 1m,
                    DueDate: paidDate,
                    Iban: null,
                    BankName: null,
                    PaidDate: paidDate,
                    PaymentDetails: PaidDetails,
                    CashRegister: PaidCashRegister);
                var paymentResult = await _sender.Send(paymentCommand, ct);
                if (paymentResult.IsError)
                {
                    ErrorMessage = paymentResult.FirstError.Description;
                    return;
                }
            }

            // If the company query fails or has no supplier info, the defaults are skipped and
            // saving still completes.
            var companyResult = await _sender.Send(new GetCompanyQuery(), ct);
            if (!companyResult.IsError && companyResult.Value?.SupplierInfo is { } supplier)
            {
                // The results of these three default commands are not inspected, so none of them
                // stops the chain.
                if (supplier.ApplyStampByDefault)
                    await _sender.Send(new SetInvoiceStampCommand(invoiceId, 2.00m), ct);

                if (supplier.DefaultWithholdingType is { } whType)
                    await _sender.Send(new SetInvoiceWithholdingTaxCommand(
                        invoiceId, whType, null, supplier.DefaultWithholdingRate ?? 0m, supplier.DefaultWithholdingPaymentReason), ct);

                // Rivalsa is applied only when both the fund type and the rate are set; a missing
                // rivalsa VAT rate falls back to 22.
                if (supplier.DefaultRivalsaTipoCassa is { } cassa && supplier.DefaultRivalsaRate is { } rivRate)
                    await _sender.Send(new SetInvoiceRivalsaCommand(
                        invoiceId, cassa, rivRate, null, supplier.DefaultRivalsaVatRate ?? 22m, supplier.DefaultRivalsaSubjectToWithholding), ct);
            }

            // Reached only after every checked step succeeded; any early return leaves the form
            // open with ErrorMessage set.
            await _onSaved(invoiceId);
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// The customer of the form as the command that puts it on the invoice: also used for a draft
    /// made from a customer's appointments, with that customer picked here.
    /// </summary>
    internal SetInvoiceTemporaryCustomerCommand TemporaryCustomerCommand(string invoiceId) => new(
        invoiceId, TempCountryCode, TempVatId, TempFiscalCode, TempCompanyName,
        TempFirstName, TempLastName, TempStreet, TempStreetNumber, TempPostalCode,
        TempCity, TempProvince, TempAddressCountry, TempEmail, TempSdiCode, TempPecAddress);

    private async Task<string?> RegisterCustomerAsync(CancellationToken ct)
    {
        string customerId;

        if (!IsCompany)
        {
            // A person needs at least one of first or last name; the missing one is sent as an
            // empty string.
            if (string.IsNullOrWhiteSpace(TempFirstName) && string.IsNullOrWhiteSpace(TempLastName))
            {
                ErrorMessage = "Per registrare una persona inserisci almeno nome o cognome.";
                return null;
            }

            var created = await _sender.Send(new CreatePersonCustomerCommand(
                TempFirstName ?? string.Empty,
                TempLastName ?? string.Empty,
                FiscalCode: TempFiscalCode,
                VatNumber: TempVatId), ct);
            if (created.IsError) { ErrorMessage = created.FirstError.Description; return null; }
            customerId = created.Value.Id;
        }
        else
        {
            // A company needs a name; the null-forgiving operator below relies on this check.
            if (string.IsNullOrWhiteSpace(TempCompanyName))
            {
                ErrorMessage = "Per registrare un'azienda inserisci la ragione sociale.";
                return null;
            }

            var created = await _sender.Send(new CreateCompanyCustomerCommand(
                TempCompanyName!,
                VatNumber: TempVatId,
                FiscalCode: TempFiscalCode), ct);
            if (created.IsError) { ErrorMessage = created.FirstError.Description; return null; }
            customerId = created.Value.Id;
        }

        // The address is added only when street, postal code and city are all non-blank; otherwise
        // the customer is registered without one.
        if (!string.IsNullOrWhiteSpace(TempStreet) && !string.IsNullOrWhiteSpace(TempPostalCode)
                                                   && !string.IsNullOrWhiteSpace(TempCity))
        {
            var addressResult = await _sender.Send(new AddAddressCommand(
                customerId,
                Domain.Customers.ValueObjects.AddressType.Billing,
                TempStreet!,
                TempStreetNumber ?? string.Empty,
                TempCity!,
                TempProvince ?? string.Empty,
                TempPostalCode!,
                TempAddressCountry), ct);
            if (addressResult.IsError) { ErrorMessage = addressResult.FirstError.Description; return null; }
        }

        // Returned even when no address was added; a null return always comes with ErrorMessage
        // set.
        return customerId;
    }
}
