/*
 * Runs the inline editors of an invoice detail screen: the customer block, payments, payment
 * templates, lines, number and issue date, plus XML validation and sending. Each editor starts by
 * copying current values into scratch properties and setting an IsEditing or IsAdding flag. Saving
 * sends a command through _sender, shows the first error's description on failure, and otherwise
 * calls ReloadAsync. PopulateFrom fills every displayed property from an InvoiceDto and closes
 * most editors. It also stores _currentDto and _currentCustomerSnapshot, which StartEditCustomer
 * and ApplyTemplateAsync read later. Dates are shown and parsed as dd/MM/yyyy text.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Seeds the Temp* fields from the last customer snapshot, loads the customer picker list once,
    /// then opens the editor. With a null snapshot every optional field becomes null, Street,
    /// PostalCode and City become empty strings, and both country fields get the "IT" default.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task StartEditCustomer(CancellationToken ct)
    {
        var snap = _currentCustomerSnapshot;
        // Company mode needs a company name and a blank first name. A snapshot with both a company
        // name and a first name is therefore edited as a person.
        IsCompany = !string.IsNullOrWhiteSpace(snap?.CompanyName) &&
                    string.IsNullOrWhiteSpace(snap?.FirstName);
        TempCountryCode = snap?.CountryCode ?? "IT";
        TempVatId = snap?.VatId;
        TempFiscalCode = snap?.FiscalCode;
        TempCompanyName = snap?.CompanyName;
        TempFirstName = snap?.FirstName;
        TempLastName = snap?.LastName;
        TempStreet = snap?.Street ?? string.Empty;
        TempStreetNumber = snap?.StreetNumber;
        TempPostalCode = snap?.PostalCode ?? string.Empty;
        TempCity = snap?.City ?? string.Empty;
        TempProvince = snap?.Province;
        TempAddressCountry = snap?.AddressCountry ?? "IT";
        TempEmail = snap?.Email;
        TempSdiCode = snap?.SdiCode;
        TempPecAddress = snap?.PecAddress;

        // A failed query shows no error and leaves _customersLoaded false, so the next
        // StartEditCustomer retries while the existing list stays as it was.
        if (!_customersLoaded)
        {
            var result = await _sender.Send(new GetAllCustomersQuery(), ct);
            if (!result.IsError)
            {
                Customers.Clear();
                foreach (var c in result.Value)
                    Customers.Add(new CustomerPickerItem(c.Id, c.DisplayName ?? c.Id, c));
                _customersLoaded = true;
            }
        }

        // Clears the search and selection left over from an earlier session so the picker opens
        // unfiltered.
        CustomerSearchText = string.Empty;
        SelectedCustomer = null;
        IsEditingCustomer = true;
    }

    /// <summary>
    /// Only closes the editor. The Temp* values stay until StartEditCustomer overwrites them.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void CancelEditCustomer() => IsEditingCustomer = false;

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private Task SaveCustomerAsync(CancellationToken ct) => PersistCustomerAsync(false, ct);

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private Task SaveAndRegisterCustomerAsync(CancellationToken ct) => PersistCustomerAsync(true, ct);

    /// <summary>
    /// Always stores the Temp* data on the invoice first. Only when registerInAnagrafica is set
    /// does it then create or update the registered customer and link it. Any failure returns
    /// before ReloadAsync, so the temporary customer stays stored and the screen is not refreshed.
    /// </summary>
    private async Task PersistCustomerAsync(bool registerInAnagrafica, CancellationToken ct)
    {
        // Clears any earlier message so that a successful run leaves none visible.
        ErrorMessage = null;

        var result = await _sender.Send(new SetInvoiceTemporaryCustomerCommand(
            Id,
            TempCountryCode,
            TempVatId,
            TempFiscalCode,
            TempCompanyName,
            TempFirstName,
            TempLastName,
            TempStreet,
            TempStreetNumber,
            TempPostalCode,
            TempCity,
            TempProvince,
            TempAddressCountry,
            TempEmail,
            TempSdiCode,
            TempPecAddress), ct);

        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        if (registerInAnagrafica)
        {
            var newCustomerId = await RegisterCustomerAsync(ct);
            // A null id means RegisterCustomerAsync has already set ErrorMessage.
            if (newCustomerId is null) return;

            // The invoice is linked again even when an existing customer was updated under the same
            // id: setting the temporary customer above removed the link.
            var linkResult = await _sender.Send(new LinkInvoiceCustomerIdCommand(Id, newCustomerId), ct);
            if (linkResult.IsError) { ErrorMessage = linkResult.FirstError.Description; return; }
        }

        await ReloadAsync(ct);
    }

    private async Task<string?> RegisterCustomerAsync(CancellationToken ct)
    {
        // PopulateFrom turns a missing customer id into an empty string. So an invoice with a
        // linked customer updates that customer and returns its id, and any other invoice creates
        // a new customer.
        if (!string.IsNullOrEmpty(CustomerId))
            return await UpdateExistingCustomerAsync(ct) ? CustomerId : null;
        else
            return await CreateNewCustomerAsync(ct);
    }

    // Returns true on success, sets ErrorMessage and returns false on failure
    private async Task<bool> UpdateExistingCustomerAsync(CancellationToken ct)
    {
        // The name check matches the one in CreateNewCustomerAsync, so both paths accept the same
        // input.
        if (!IsCompany)
        {
            if (string.IsNullOrWhiteSpace(TempFirstName) && string.IsNullOrWhiteSpace(TempLastName))
            {
                ErrorMessage = "Per registrare una persona inserisci almeno nome o cognome.";
                return false;
            }
            var r = await _sender.Send(new UpdatePersonNameCommand(CustomerId!, TempFirstName ?? string.Empty, TempLastName ?? string.Empty), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return false; }
        }
        else
        {
            if (string.IsNullOrWhiteSpace(TempCompanyName))
            {
                ErrorMessage = "Per registrare un'azienda inserisci la ragione sociale.";
                return false;
            }
            var r = await _sender.Send(new UpdateCompanyNameCommand(CustomerId!, TempCompanyName), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return false; }
        }

        // Billing data is sent only when a fiscal code or a VAT id is present. Blank Temp values
        // never overwrite stored ones.
        if (!string.IsNullOrWhiteSpace(TempFiscalCode) || !string.IsNullOrWhiteSpace(TempVatId))
        {
            var r = await _sender.Send(new UpdateCustomerBillingInfoCommand(CustomerId!, TempFiscalCode, TempVatId, null, null), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return false; }
        }

        // The address is touched only when street, postal code and city are all non-blank. For
        // example, a street and city with an empty postal code leave the stored address unchanged.
        if (!string.IsNullOrWhiteSpace(TempStreet) &&
            !string.IsNullOrWhiteSpace(TempPostalCode) &&
            !string.IsNullOrWhiteSpace(TempCity))
        {
            // Idempotency: remove any existing registered address before adding — prevents
            // duplicate entries when the user registers the same customer twice.
            var customerResult = await _sender.Send(new GetCustomerByIdQuery(CustomerId!), ct);
            // If the lookup fails, nothing is removed and the add is still attempted. The remove
            // command's result is not checked.
            if (!customerResult.IsError)
            {
                var existing = customerResult.Value.Addresses
                    .FirstOrDefault(a => a.Type == AddressType.RegisteredOffice);
                // Only the first registered-office address found is removed.
                if (existing is not null)
                    await _sender.Send(new RemoveAddressCommand(
                        CustomerId!, AddressType.RegisteredOffice,
                        existing.Street, existing.StreetNumber, existing.City,
                        existing.Province, existing.PostalCode, existing.Country), ct);
            }

            // Missing street number and province are sent as empty strings.
            var addrResult = await _sender.Send(new AddAddressCommand(
                CustomerId!,
                AddressType.RegisteredOffice,
                TempStreet,
                TempStreetNumber ?? string.Empty,
                TempCity,
                TempProvince ?? string.Empty,
                TempPostalCode,
                TempAddressCountry), ct);
            if (addrResult.IsError) { ErrorMessage = addrResult.FirstError.Description; return false; }
        }

        return true;
    }

    // Returns the new customer ID on success, sets ErrorMessage and returns null on failure
    private async Task<string?> CreateNewCustomerAsync(CancellationToken ct)
    {
        // Both branches assign customerId before it is used or return null first.
        string customerId;

        if (!IsCompany)
        {
            if (string.IsNullOrWhiteSpace(TempFirstName) && string.IsNullOrWhiteSpace(TempLastName))
            {
                ErrorMessage = "Per registrare una persona inserisci almeno nome o cognome.";
                return null;
            }
            // A new person gets fiscal code and VAT at creation, while UpdateExistingCustomerAsync
            // sends them as a separate billing command.
            var r = await _sender.Send(new CreatePersonCustomerCommand(
                TempFirstName ?? string.Empty,
                TempLastName ?? string.Empty,
                FiscalCode: TempFiscalCode,
                VatNumber: TempVatId), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            customerId = r.Value.Id;
        }
        else
        {
            if (string.IsNullOrWhiteSpace(TempCompanyName))
            {
                ErrorMessage = "Per registrare un'azienda inserisci la ragione sociale.";
                return null;
            }
            var r = await _sender.Send(new CreateCompanyCustomerCommand(TempCompanyName, TempFiscalCode, TempVatId), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            customerId = r.Value.Id;
        }

        // The address rule is the same as in UpdateExistingCustomerAsync. If this step fails, the
        // customer already exists, but null is returned, so the invoice is not linked to it.
        if (!string.IsNullOrWhiteSpace(TempStreet) &&
            !string.IsNullOrWhiteSpace(TempPostalCode) &&
            !string.IsNullOrWhiteSpace(TempCity))
        {
            var r = await _sender.Send(new AddAddressCommand(
                customerId,
                AddressType.RegisteredOffice,
                TempStreet,
                TempStreetNumber ?? string.Empty,
                TempCity,
                TempProvince ?? string.Empty,
                TempPostalCode,
                TempAddressCountry), ct);
            if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
        }

        return customerId;
    }

    /// <summary>
    /// Resets every field of the new-payment form. Both dates start as today's date in the same
    /// dd/MM/yyyy format that SaveAddPaymentAsync parses.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void StartAddPayment()
    {
        NewPaymentMethodCode = "BankTransfer";
        NewPaymentAmountText = string.Empty;
        NewPaymentDueDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
        NewPaymentIban = null;
        NewPaymentBankName = null;
        NewPaymentAlreadyPaid = false;
        NewPaymentPaidDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
        NewPaymentDetails = null;
        NewPaymentCashRegister = null;
        NewPaymentError = null;
        IsAddingPayment = true;
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void CancelAddPayment() => IsAddingPayment = false;

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task SaveAddPaymentAsync(CancellationToken ct)
    {
        // NumberStyles.Any with the current culture accepts grouping and currency symbols. In a
        // culture with comma decimals and dot grouping, "1.234,50" parses as 1234.50. Zero and
        // negative amounts are rejected.
        if (!decimal.TryParse(NewPaymentAmountText, NumberStyles.Any, CultureInfo.CurrentCulture, out var amount) || amount <= 0)
        {
            NewPaymentError = "Importo non valido.";
            return;
        }

        // A blank due date is allowed and sent as null. Non-blank text must match the exact
        // format.
        DateOnly? dueDate = null;
        if (!string.IsNullOrWhiteSpace(NewPaymentDueDateText))
        {
            if (!DateOnly.TryParseExact(NewPaymentDueDateText, "dd/MM/yyyy", null, DateTimeStyles.None, out var parsedDue))
            {
                NewPaymentError = "Data scadenza non valida (gg/mm/aaaa).";
                return;
            }
            dueDate = parsedDue;
        }

        DateOnly? actualPaymentDate = null;
        // The paid-date text is read only when the payment is marked as already paid. Otherwise
        // PaidDate is sent as null.
        if (NewPaymentAlreadyPaid)
        {
            if (!DateOnly.TryParseExact(NewPaymentPaidDateText, "dd/MM/yyyy", null, DateTimeStyles.None, out var parsedPaid))
            {
                NewPaymentError = "Data incasso non valida (gg/mm/aaaa).";
                return;
            }
            actualPaymentDate = parsedPaid;
        }

        // The error is cleared only after every local check passes.
        NewPaymentError = null;
        var addResult = await _sender.Send(new AddInvoicePaymentCommand(
            Id, NewPaymentMethodCode, amount,
            DueDate: dueDate,
            Iban: NewPaymentIban,
            BankName: NewPaymentBankName,
            PaidDate: actualPaymentDate,
            PaymentDetails: NewPaymentDetails,
            CashRegister: NewPaymentCashRegister), ct);

        if (addResult.IsError)
        {
            NewPaymentError = addResult.FirstError.Description;
            return;
        }

        // The form closes only on success, so rejected input stays in place for correction.
        IsAddingPayment = false;
        await ReloadAsync(ct);
    }

    /// <summary>
    /// Replaces all invoice payments with the schedule generated from the selected template. A
    /// missing template does nothing.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task ApplyTemplateAsync(CancellationToken ct)
    {
        if (SelectedTemplate is null) return;

        // The gross total is read from the last populated DTO. With no DTO it counts as zero and
        // triggers the error below.
        var gross = _currentDto?.GrossTotal.Amount ?? 0m;
        if (gross <= 0)
        {
            ErrorMessage = "Impossibile determinare il totale fattura.";
            return;
        }

        DateOnly issueDate;
        // Unparsable IssueDate text falls back to today rather than aborting.
        if (!DateOnly.TryParseExact(IssueDate, "dd/MM/yyyy", null, DateTimeStyles.None, out issueDate))
        {
            issueDate = DateOnly.FromDateTime(DateTime.Today);
        }

        var payments = PaymentTemplateService.Generate(SelectedTemplate.Code, gross, issueDate);

        ErrorMessage = null;
        var result = await _sender.Send(new ReplaceInvoicePaymentsCommand(Id, payments), ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        await ReloadAsync(ct);
    }

    /// <summary>
    /// Opens the add-line form. Its callbacks close the form, and the save callback also reloads.
    /// Those callbacks get no command token, so ReloadAsync receives CancellationToken.None.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void StartAddLine()
    {
        var nextLineNumber = Lines.Count > 0 ? Lines.Max(l => l.LineNumber) + 1 : 1;
        AddLineForm = new AddInvoiceLineFormViewModel(
            _sender, _modules, Id, nextLineNumber,
            onCancel: () => { IsAddingLine = false; AddLineForm = null; },
            onSaved: async () =>
            {
                IsAddingLine = false;
                AddLineForm = null;
                await ReloadAsync(CancellationToken.None);
            });
        IsAddingLine = true;
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void StartEditLine(InvoiceLineRowViewModel row)
    {
        // The form is built from the row's DTO, and its callbacks close it the same way the
        // add-line form's callbacks do.
        EditLineForm = new EditInvoiceLineFormViewModel(
            _sender, Id, row.Dto,
            onCancel: () => { IsEditingLine = false; EditLineForm = null; },
            onSaved: async () =>
            {
                IsEditingLine = false;
                EditLineForm = null;
                await ReloadAsync(CancellationToken.None);
            });
        IsEditingLine = true;
    }

    /// <summary>
    /// Lines are identified by their LineNumber, not by their position in Lines.
    /// </summary>
    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task RemoveLineAsync(int lineNumber, CancellationToken ct)
    {
        ErrorMessage = null;
        var result = await _sender.Send(new RemoveInvoiceLineCommand(Id, lineNumber), ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        await ReloadAsync(ct);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task MarkReadyToSendAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        var result = await _sender.Send(new MarkInvoiceReadyToSendCommand(Id), ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        // Success clears any earlier validation result, which no longer matches the invoice's new
        // state.
        XsdValidationMessage = null;
        await ReloadAsync(ct);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task ValidateXsdAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        XsdValidationMessage = null;
        XsdValidationSuccess = false;

        // Generates the XML first when none is loaded. A generation failure goes to ErrorMessage,
        // and validation is not attempted.
        if (XmlContent == null)
        {
            var generateResult = await _sender.Send(new GenerateInvoiceXmlCommand(Id), ct);
            if (generateResult.IsError)
            {
                ErrorMessage = generateResult.FirstError.Description;
                return;
            }
            // Reload to get the generated XML
            await ReloadAsync(ct);
        }

        // Validation runs on the stored invoice by Id. Its outcome is reported only through the
        // two Xsd properties, never ErrorMessage.
        var result = await _sender.Send(new ValidateInvoiceXmlCommand(Id), ct);
        if (result.IsError)
        {
            XsdValidationMessage = result.FirstError.Description;
            XsdValidationSuccess = false;
        }
        else
        {
            XsdValidationMessage = "XML valido — schema XSD verificato con successo.";
            XsdValidationSuccess = true;
        }
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task SendToSdiAsync(CancellationToken ct)
    {
        // Sending needs explicit confirmation. Declining returns without clearing the earlier
        // error or outcome text.
        var confirm = await _dialog.ShowConfirmAsync(
            title: "Invia allo SDI",
            message: $"Vuoi inviare la fattura {Number} allo SDI tramite Fattura Lorrenix? L'operazione non è reversibile.",
            options: new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Invia", CancelText = "Annulla" },
            ct);
        if (!confirm.Confirmed) return;

        ErrorMessage = null;
        SendOutcomeText = null;

        var result = await _sender.Send(new SendInvoiceCommand(Id), ct);
        // On failure ErrorMessage shows only the first error, while SendOutcomeText is built from
        // the full error list.
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            SendOutcomeText = FormatErrorOutcome(result.Errors);
            return;
        }

        var outcome = result.Value;
        SendOutcomeText = FormatSuccessOutcome(outcome);
        await ReloadAsync(ct);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task SaveToFolderAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        // Uses the same send command with "Folder" as second argument. Unlike SendToSdiAsync, it
        // asks for no confirmation and does not reload.
        var result = await _sender.Send(new SendInvoiceCommand(Id, "Folder"), ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        await _dialog.ShowConfirmAsync(
            title: "File salvato",
            message: $"L'XML della fattura {Number} è stato salvato nella cartella configurata.",
            options: new DialogOptions { ButtonSet = DialogButtonSet.Ok },
            ct);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void StartEditNumber()
    {
        // Starts the editor from the currently shown number.
        NumberEditText = Number;
        IsEditingNumber = true;
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void CancelEditNumber() => IsEditingNumber = false;

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task SaveNumberAsync(CancellationToken ct)
    {
        // Empty or whitespace-only numbers are rejected locally, before any command is sent.
        if (string.IsNullOrWhiteSpace(NumberEditText))
        {
            ErrorMessage = "Il numero fattura non può essere vuoto.";
            return;
        }
        ErrorMessage = null;
        var result = await _sender.Send(new UpdateInvoiceNumberCommand(Id, NumberEditText), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void StartEditIssueDate()
    {
        IssueDateEditText = IssueDate;
        IsEditingIssueDate = true;
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void CancelEditIssueDate() => IsEditingIssueDate = false;

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private async Task SaveIssueDateAsync(CancellationToken ct)
    {
        // The edited text must match dd/MM/yyyy exactly. Otherwise nothing is sent.
        if (!DateOnly.TryParseExact(IssueDateEditText, "dd/MM/yyyy", null, DateTimeStyles.None, out var date))
        {
            ErrorMessage = "Data non valida. Usa il formato gg/mm/aaaa.";
            return;
        }
        ErrorMessage = null;
        var result = await _sender.Send(new UpdateInvoiceIssueDateCommand(Id, date), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    /// <summary>
    /// Rebuilds all displayed state from one DTO. The stored DTO and customer snapshot become the
    /// source for later template application and customer editing.
    /// </summary>
    private void PopulateFrom(InvoiceDto dto)
    {
        _currentDto = dto;
        Id = dto.Id;
        Number = dto.Number;
        Type = dto.Type;
        Status = dto.Status;
        // Null becomes an empty string, which RegisterCustomerAsync tests to choose between update
        // and create.
        CustomerId = dto.CustomerId ?? string.Empty;
        IssueDate = dto.IssueDate.ToString("dd/MM/yyyy");
        Currency = dto.Currency;
        Description = dto.Description;
        TaxableAmount = FormatMoney(dto.TaxableAmount);
        TotalVat = FormatMoney(dto.TotalVat);
        GrossTotal = FormatMoney(dto.GrossTotal);
        NetPayable = FormatMoney(dto.NetPayable);
        SupplierDisplayName = dto.Supplier?.DisplayName;
        // Falls back to the placeholder text when no customer id exists, and otherwise to the raw
        // id.
        CustomerDisplayName = dto.Customer?.DisplayName
                              ?? (string.IsNullOrEmpty(dto.CustomerId) ? "Nessun cliente selezionato" : dto.CustomerId);
        _currentCustomerSnapshot = dto.Customer;

        Lines.Clear();
        foreach (var line in dto.Lines)
            Lines.Add(new InvoiceLineRowViewModel(line));

        Payments.Clear();
        // Each payment row gets its index in dto.Payments and a callback that reloads the whole
        // invoice after the row changes.
        for (int i = 0; i < dto.Payments.Count; i++)
        {
            var idx = i;
            Payments.Add(new PaymentRowViewModel(_sender, dto.Id, idx, dto.Payments[i], () => ReloadAsync(CancellationToken.None)));
        }

        // Closes these editors so the refreshed values are not hidden behind stale forms. The
        // add-line form is closed only by its own callbacks.
        IsEditingNumber = false;
        IsEditingIssueDate = false;
        IsEditingCustomer = false;
        IsAddingPayment = false;
        IsEditingLine = false;
        EditLineForm = null;

        XmlContent = dto.XmlContent;

        // Without tracking data all SDI fields are cleared, so values from an earlier load do not
        // linger.
        if (dto.SdiTracking is { } tracking)
        {
            SdiLastStato = tracking.LastStato;
            SdiLastMessage = tracking.LastMessage;
            SdiFileName = tracking.SdiFileName;
            SdiLastUpdatedAt = tracking.LastUpdatedAt;
            // The sync time is converted from UTC to local time for display.
            SdiLastSyncedAt = tracking.LastSyncedAtUtc.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
        }
        else
        {
            SdiLastStato = null;
            SdiLastMessage = null;
            SdiFileName = null;
            SdiLastUpdatedAt = null;
            SdiLastSyncedAt = null;
        }

        StampDisplay = dto.Stamp is not null ? $"{dto.Stamp.Amount:N2} {dto.Stamp.Currency}" : null;
        // The label comes from WithholdingTypeOption, with the enum name as fallback. A rate of 20
        // and an amount of 200 EUR give "<label> | 20% → −200.00 EUR" in a culture with dot
        // decimals.
        WithholdingDisplay = dto.WithholdingTax is { } wh
            ? $"{WithholdingTypeOption.All.FirstOrDefault(o => o.Value == wh.Type.ToString())?.DisplayLabel ?? wh.Type.ToString()} | {wh.Rate:N0}% → −{wh.Amount.Amount:N2} {wh.Amount.Currency}"
            : null;
        // Shows the fund code, then its label, or the code again if no option matches. The rate
        // uses one decimal, so 4 is shown as "4.0%".
        RivalsaDisplay = dto.Rivalsa is { } rv
            ? $"{rv.TipoCassa} {RivalsaTipoCassaOption.All.FirstOrDefault(o => o.Code == rv.TipoCassa)?.Label ?? rv.TipoCassa} | {rv.Rate:N1}% → +{rv.Amount.Amount:N2} {rv.Amount.Currency}"
            : null;
        // The breakdown strings hold only signed amounts: stamp and rivalsa are added, and
        // withholding is subtracted.
        StampBreakdownDisplay = dto.Stamp is not null ? $"+{dto.Stamp.Amount:N2} {dto.Stamp.Currency}" : null;
        WithholdingBreakdownDisplay = dto.WithholdingTax is not null ? $"−{dto.WithholdingTax.Amount.Amount:N2} {dto.WithholdingTax.Amount.Currency}" : null;
        RivalsaBreakdownDisplay = dto.Rivalsa is not null ? $"+{dto.Rivalsa.Amount.Amount:N2} {dto.Rivalsa.Amount.Currency}" : null;
        // The property pattern shows rivalsa VAT only when a rivalsa exists and its VAT amount is
        // not zero.
        RivalsaVatBreakdownDisplay = dto.Rivalsa is { VatAmount.Amount: not 0m } rvat
            ? $"+{rvat.VatAmount.Amount:N2} {rvat.VatAmount.Currency}" : null;
    }
}
