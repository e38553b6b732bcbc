/*
 * Fills the invoice detail screen from an InvoiceDto and runs its inline edits for number, issue
 * date, customer, payments and lines, plus XSD validation and sending. Most commands follow one
 * pattern: validate the typed text locally, send a command through _sender, and on failure show
 * the first error's description in ErrorMessage (or NewPaymentError). On success they call
 * ReloadAsync to refresh the invoice. Dates travel as dd/MM/yyyy text in both directions. The
 * customer editor works on Temp… fields seeded from the stored customer snapshot, and can also
 * create or update a registered customer and link it.
 */
using System.Globalization;
using System.Text.Json;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Catalog.Products.Commands;
using Lorrenix.Application.Catalog.Products.DTOs;
using Lorrenix.Application.Catalog.Products.Queries;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices.Entities;
using Lorrenix.Infrastructure.Invoice.Folder.Services;
using Lorrenix.Licensing.Services;
using Lorrenix.Application.Invoices;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Synaptrix;
using Lifter.Core.Dialog;
using Lorrenix.Infrastructure.Presentation.Services;
using Avalonia.Controls;
using System.Linq;
using Avalonia;
using Lorrenix.Infrastructure.Invoice.Xml;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    // ── Population ─────────────────────────────────────────────────────────────

    private void PopulateFrom(InvoiceDto dto)
    {
        // Keeps the DTO currently shown alongside the flattened display properties set below.
        _currentDto = dto;
        Id               = dto.Id;
        Number           = dto.Number;
        Type             = dto.Type;
        Status           = dto.Status;
        // A missing customer id becomes an empty string, and RegisterCustomerAsync tests that with
        // IsNullOrEmpty to choose between updating an existing customer and creating a new one.
        CustomerId       = dto.CustomerId ?? string.Empty;
        // In both this custom format and the null-provider parses below, '/' stands for the
        // current culture's date separator, so the text round-trips through SaveIssueDateAsync and
        // ApplyTemplateAsync under the same culture.
        IssueDate        = dto.IssueDate.ToString("dd/MM/yyyy");
        Currency         = dto.Currency;
        Description      = dto.Description;
        TaxableAmount    = FormatMoney(dto.TaxableAmount);
        TotalVat         = FormatMoney(dto.TotalVat);
        GrossTotal       = FormatMoney(dto.GrossTotal);
        NetPayable       = FormatMoney(dto.NetPayable);
        SupplierDisplayName = dto.Supplier?.DisplayName;
        // Falls back from the snapshot's display name to the raw customer id, and to a placeholder
        // only when there is no id at all.
        CustomerDisplayName = dto.Customer?.DisplayName
            ?? (string.IsNullOrEmpty(dto.CustomerId) ? "Nessun cliente selezionato" : dto.CustomerId);
        // StartEditCustomer reads this snapshot to seed the Temp… fields, so it must be set on
        // every population.
        _currentCustomerSnapshot = dto.Customer;

        // Line rows are rebuilt from scratch on each population rather than merged, so no row
        // survives from the previous DTO.
        Lines.Clear();
        foreach (var l in dto.Lines)
            Lines.Add(new InvoiceLineRowViewModel(l));

        Payments.Clear();
        // An index loop rather than foreach, because each payment row receives its position i in
        // dto.Payments along with the invoice id. It also gets a callback that reloads the whole
        // detail with CancellationToken.None once the row changes itself.
        for (var i = 0; i < dto.Payments.Count; i++)
            Payments.Add(new PaymentRowViewModel(_sender, dto.Id, i, dto.Payments[i], () => ReloadAsync(CancellationToken.None)));

        // Every editor flag except IsAddingLine is reset here, and EditLineForm is dropped, so a
        // repopulation closes these panels.
        IsEditingNumber     = false;
        IsEditingIssueDate  = false;
        IsEditingCustomer   = false;
        IsAddingPayment     = false;
        IsEditingLine       = false;
        EditLineForm        = null;
        XmlContent          = dto.XmlContent;
        // When tracking is absent, all five SDI fields are nulled so values from an earlier
        // population do not linger.
        if (dto.SdiTracking is { } tracking)
        {
            SdiLastStato      = tracking.LastStato;
            SdiLastMessage    = tracking.LastMessage;
            SdiFileName       = tracking.SdiFileName;
            SdiLastUpdatedAt  = tracking.LastUpdatedAt;
            // The stored timestamp is UTC and is converted to local time before formatting.
            SdiLastSyncedAt   = tracking.LastSyncedAtUtc.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
        }
        else
        {
            SdiLastStato = null; SdiLastMessage = null; SdiFileName = null;
            SdiLastUpdatedAt = null; SdiLastSyncedAt = null;
        }
        StampDisplay = dto.Stamp is { } sb ? $"{sb.Amount:N2} {sb.Currency}" : null;
        // The label comes from the withholding option whose Value equals the type's ToString(),
        // falling back to that raw name. The rate is shown with no decimals and the amount is
        // shown negated. For example, Rate 20 and Amount 200 EUR end in "20% → −200.00 EUR", using
        // the current culture's separators.
        WithholdingDisplay = dto.WithholdingTax is { } wtb
            ? $"{WithholdingTypeOption.All.FirstOrDefault(o => o.Value == wtb.Type.ToString())?.DisplayLabel ?? wtb.Type.ToString()} | {wtb.Rate:N0}% → −{wtb.Amount.Amount:N2} {wtb.Amount.Currency}"
            : null;
        // Shows the cassa code followed by the label of the option with the same Code, or the code
        // again when none matches. The rate keeps one decimal, and the amount is shown as an
        // addition.
        RivalsaDisplay = dto.Rivalsa is { } rvb
            ? $"{rvb.TipoCassa} {RivalsaTipoCassaOption.All.FirstOrDefault(o => o.Code == rvb.TipoCassa)?.Label ?? rvb.TipoCassa} | {rvb.Rate:N1}% → +{rvb.Amount.Amount:N2} {rvb.Amount.Currency}"
            : null;
        // The breakdown strings carry only signed amounts: stamp and rivalsa are shown with '+',
        // and withholding is shown with '−'.
        StampBreakdownDisplay = dto.Stamp is { } bsb ? $"+{bsb.Amount:N2} {bsb.Currency}" : null;
        WithholdingBreakdownDisplay = dto.WithholdingTax is { } bwt ? $"−{bwt.Amount.Amount:N2} {bwt.Amount.Currency}" : null;
        RivalsaBreakdownDisplay = dto.Rivalsa is { } brv ? $"+{brv.Amount.Amount:N2} {brv.Amount.Currency}" : null;
        // The property pattern also requires a non-zero rivalsa VAT, so a rivalsa with 0 VAT still
        // yields null here.
        RivalsaVatBreakdownDisplay = dto.Rivalsa is { VatAmount.Amount: not 0m } rvat
            ? $"+{rvat.VatAmount.Amount:N2} {rvat.VatAmount.Currency}" : null;
    }

    // ── Edit number commands ───────────────────────────────────────────────────

    [RelayCommand]
    private void StartEditNumber()
    {
        // The edit box starts from the current number, and cancelling only lowers the flag, so
        // Number is left untouched.
        NumberEditText   = Number;
        IsEditingNumber  = true;
    }

    [RelayCommand]
    private void CancelEditNumber() => IsEditingNumber = false;

    [RelayCommand]
    private async Task SaveNumberAsync(CancellationToken ct)
    {
        // Blank or whitespace-only input is rejected before any command is sent. Other text is
        // sent exactly as typed, without trimming.
        if (string.IsNullOrWhiteSpace(NumberEditText))
        {
            ErrorMessage = "Il numero fattura non può essere vuoto.";
            return;
        }
        ErrorMessage = null;
        // ErrorMessage is cleared before sending, so a success does not leave an earlier message
        // on screen.
        var result = await _sender.Send(new UpdateInvoiceNumberCommand(Id, NumberEditText), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    // ── Edit issue date commands ───────────────────────────────────────────────

    [RelayCommand]
    private void StartEditIssueDate()
    {
        IssueDateEditText  = IssueDate;
        IsEditingIssueDate = true;
    }

    [RelayCommand]
    private void CancelEditIssueDate() => IsEditingIssueDate = false;

    [RelayCommand]
    private async Task SaveIssueDateAsync(CancellationToken ct)
    {
        // Only the exact dd/MM/yyyy shape is accepted. Anything else stops here with a message and
        // sends nothing.
        if (!DateOnly.TryParseExact(IssueDateEditText, "dd/MM/yyyy",
                null, DateTimeStyles.None, out var newDate))
        {
            ErrorMessage = "Data non valida. Usa il formato gg/mm/aaaa.";
            return;
        }

        ErrorMessage = null;
        var result = await _sender.Send(new UpdateInvoiceIssueDateCommand(Id, newDate), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    // ── Edit customer commands ─────────────────────────────────────────────────

    [RelayCommand]
    private async Task StartEditCustomer(CancellationToken ct)
    {
        var snap = _currentCustomerSnapshot;

        // Pre-populate temp fields from the current stored snapshot
        IsCompany             = !string.IsNullOrWhiteSpace(snap?.CompanyName) && string.IsNullOrWhiteSpace(snap?.FirstName);
        // IsCompany is inferred from the snapshot: a company name is present and no first name.
        // Without a snapshot, both country fields default to "IT" and the address strings default
        // to empty.
        TempCountryCode       = snap?.CountryCode ?? "IT";
        TempVatId             = snap?.VatId;
        TempFiscalCode        = snap?.FiscalCode;
        TempCompanyName       = snap?.CompanyName;
        TempFirstName         = snap?.FirstName;
        TempLastName          = snap?.LastName;
        TempStreet            = snap?.Street ?? string.Empty;
        TempStreetNumber      = snap?.StreetNumber;
        TempPostalCode        = snap?.PostalCode ?? string.Empty;
        TempCity              = snap?.City ?? string.Empty;
        TempProvince          = snap?.Province;
        TempAddressCountry    = snap?.AddressCountry ?? "IT";
        TempEmail             = snap?.Email;
        TempSdiCode           = snap?.SdiCode;
        TempPecAddress        = snap?.PecAddress;

        // The customer picker is loaded once per view model. If the query fails, the flag stays
        // false, so the next open tries again, and the list keeps its previous contents.
        if (!_customersLoaded)
        {
            var all = await _sender.Send(new GetAllCustomersQuery(), ct);
            if (!all.IsError)
            {
                Customers.Clear();
                foreach (var c in all.Value)
                    Customers.Add(new CustomerPickerItem(c.Id, c.DisplayName ?? c.Id, c));
                _customersLoaded = true;
            }
        }
        // Search text and selection are reset on every open, even when the list was already
        // loaded.
        CustomerSearchText = string.Empty;
        SelectedCustomer   = null;
        IsEditingCustomer  = true;
    }

    [RelayCommand]
    private void CancelEditCustomer() => IsEditingCustomer = false;

    /// <summary>
    /// Saves only the temporary customer snapshot on the invoice, without touching the customer
    /// registry.
    /// </summary>
    [RelayCommand]
    private Task SaveCustomerAsync(CancellationToken ct) => PersistCustomerAsync(false, ct);

    /// <summary>
    /// Saves the snapshot, then also creates or updates the registry customer and links it to the
    /// invoice when needed.
    /// </summary>
    [RelayCommand]
    private Task SaveAndRegisterCustomerAsync(CancellationToken ct) => PersistCustomerAsync(true, ct);

    /// <summary>
    /// The order is fixed: the snapshot is saved first and stops everything if it fails, then the
    /// optional registration and link follow. ReloadAsync runs only when every step succeeds. Any
    /// failure returns early with ErrorMessage set.
    /// </summary>
    private async Task PersistCustomerAsync(bool registerInAnagrafica, CancellationToken ct)
    {
        ErrorMessage = null;

        // Save temporary snapshot on the invoice entity
        var snapshotResult = await _sender.Send(new SetInvoiceTemporaryCustomerCommand(
            Id,
            CountryCode:          TempCountryCode,
            VatId:                TempVatId,
            FiscalCode:           TempFiscalCode,
            CompanyName:          TempCompanyName,
            FirstName:            TempFirstName,
            LastName:             TempLastName,
            Street:               TempStreet,
            StreetNumber:         TempStreetNumber,
            PostalCode:           TempPostalCode,
            City:                 TempCity,
            Province:             TempProvince,
            AddressCountry:       TempAddressCountry,
            Email:                TempEmail,
            SdiCode:              TempSdiCode,
            PecAddress:           TempPecAddress), ct);
        if (snapshotResult.IsError)
        {
            ErrorMessage = snapshotResult.FirstError.Description;
            return;
        }

        if (registerInAnagrafica)
        {
            var newCustomerId = await RegisterCustomerAsync(ct);
            // A null id means RegisterCustomerAsync has already set ErrorMessage. The snapshot
            // saved above remains on the invoice in that case.
            if (newCustomerId is null) return;

            // When an existing customer was updated, the returned id equals CustomerId and the
            // link is skipped, so only a newly created customer gets linked.
            if (newCustomerId != CustomerId)
            {
                var linkResult = await _sender.Send(new LinkInvoiceCustomerIdCommand(Id, newCustomerId), ct);
                if (linkResult.IsError) { ErrorMessage = linkResult.FirstError.Description; return; }
            }
        }

        await ReloadAsync(ct);
    }

    /// <summary>
    /// Creates or updates the customer in the database.
    /// Returns the customer id on success, or null on failure (ErrorMessage is set).
    /// </summary>
    private async Task<string?> RegisterCustomerAsync(CancellationToken ct)
    {
        // With a linked customer, its record is updated in place: name, then billing info, then
        // billing address. Otherwise a new person or company is created. Each step returns null at
        // its first error.
        if (!string.IsNullOrEmpty(CustomerId))
        {
            // IsCompany picks which name command runs. A person needs at least a first or last
            // name, and a company needs a company name.
            if (!IsCompany)
            {
                if (string.IsNullOrWhiteSpace(TempFirstName) && string.IsNullOrWhiteSpace(TempLastName))
                { ErrorMessage = "Per registrare una persona inserisci almeno nome o cognome."; return null; }

                var r = await _sender.Send(new UpdatePersonNameCommand(CustomerId, TempFirstName ?? string.Empty, TempLastName ?? string.Empty), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(TempCompanyName))
                { ErrorMessage = "Per registrare un'azienda inserisci la ragione sociale."; return null; }

                var r = await _sender.Send(new UpdateCompanyNameCommand(CustomerId, TempCompanyName), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }

            // Billing info is sent only when a fiscal code or VAT id was typed, with the last two
            // arguments passed as null.
            if (!string.IsNullOrWhiteSpace(TempFiscalCode) || !string.IsNullOrWhiteSpace(TempVatId))
            {
                var r = await _sender.Send(new UpdateCustomerBillingInfoCommand(CustomerId, TempFiscalCode, TempVatId, null, null), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }

            // The address is replaced only when street, postal code and city are all filled in.
            // The first billing address found is removed by its field values before the new one is
            // added.
            if (!string.IsNullOrWhiteSpace(TempStreet) && !string.IsNullOrWhiteSpace(TempPostalCode) && !string.IsNullOrWhiteSpace(TempCity))
            {
                // Remove the existing BillingAddress (if any) before adding the new one
                var cachedCustomer = await _sender.Send(new GetCustomerByIdQuery(CustomerId), ct);
                // If the lookup fails, the removal is skipped and the new address is still added.
                if (!cachedCustomer.IsError)
                {
                    var existing = cachedCustomer.Value.Addresses
                        .FirstOrDefault(a => a.Type == AddressType.BillingAddress);
                    if (existing is not null)
                        await _sender.Send(new RemoveAddressCommand(
                            CustomerId, AddressType.BillingAddress,
                            existing.Street, existing.StreetNumber,
                            existing.City, existing.Province,
                            existing.PostalCode, existing.Country), ct);
                }

                // The optional street number and province are sent as empty strings when missing.
                var r = await _sender.Send(new AddAddressCommand(
                    CustomerId, AddressType.BillingAddress,
                    TempStreet, TempStreetNumber ?? string.Empty, TempCity, TempProvince ?? string.Empty, TempPostalCode, TempAddressCountry), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }

            // The update path returns the existing id, which makes PersistCustomerAsync skip the
            // link step.
            return CustomerId;
        }

        // The create path applies the same name rules as the update path. Fiscal code and VAT id
        // go into the create command itself instead of a separate billing-info step.
        if (!IsCompany)
        {
            if (string.IsNullOrWhiteSpace(TempFirstName) && string.IsNullOrWhiteSpace(TempLastName))
            { ErrorMessage = "Per registrare una persona inserisci almeno nome o cognome."; return null; }

            var created = await _sender.Send(
                new CreatePersonCustomerCommand(
                    TempFirstName ?? string.Empty,
                    TempLastName  ?? string.Empty,
                    NationalId:      TempFiscalCode,
                    VatId:           TempVatId), ct);
            if (created.IsError) { ErrorMessage = created.FirstError.Description; return null; }
            // The new customer's id comes from the created DTO and is needed both for the address
            // and as the return value.
            var newId = created.Value.Id;

            if (!string.IsNullOrWhiteSpace(TempStreet) && !string.IsNullOrWhiteSpace(TempPostalCode) && !string.IsNullOrWhiteSpace(TempCity))
            {
                var r = await _sender.Send(new AddAddressCommand(
                    newId, AddressType.BillingAddress,
                    TempStreet, TempStreetNumber ?? string.Empty, TempCity, TempProvince ?? string.Empty, TempPostalCode, TempAddressCountry), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }
            return newId;
        }
        else
        {
            // A company needs a company name, and VAT id and fiscal code are passed along at
            // creation.
            if (string.IsNullOrWhiteSpace(TempCompanyName))
            { ErrorMessage = "Per registrare un'azienda inserisci la ragione sociale."; return null; }

            var created = await _sender.Send(
                new CreateCompanyCustomerCommand(
                    TempCompanyName,
                    VatId:      TempVatId,
                    NationalId: TempFiscalCode), ct);
            if (created.IsError) { ErrorMessage = created.FirstError.Description; return null; }
            var newId = created.Value.Id;

            if (!string.IsNullOrWhiteSpace(TempStreet) && !string.IsNullOrWhiteSpace(TempPostalCode) && !string.IsNullOrWhiteSpace(TempCity))
            {
                var r = await _sender.Send(new AddAddressCommand(
                    newId, AddressType.BillingAddress,
                    TempStreet, TempStreetNumber ?? string.Empty, TempCity, TempProvince ?? string.Empty, TempPostalCode, TempAddressCountry), ct);
                if (r.IsError) { ErrorMessage = r.FirstError.Description; return null; }
            }
            return newId;
        }
    }

    // ── Payment commands ───────────────────────────────────────────────────────

    [RelayCommand]
    private void StartAddPayment()
    {
        // Each open resets the form to bank transfer, an empty amount, due and paid dates of
        // today, and not yet paid.
        NewPaymentMethodCode   = "BankTransfer";
        NewPaymentAmountText   = string.Empty;
        NewPaymentDueDateText  = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
        NewPaymentIban         = null;
        NewPaymentBankName     = null;
        NewPaymentAlreadyPaid  = false;
        NewPaymentPaidDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
        NewPaymentDetails      = null;
        NewPaymentCashRegister = null;
        NewPaymentError        = null;
        IsAddingPayment        = true;
    }

    [RelayCommand]
    private void CancelAddPayment() => IsAddingPayment = false;

    [RelayCommand]
    private async Task SaveAddPaymentAsync(CancellationToken ct)
    {
        // The amount is parsed with the current culture and NumberStyles.Any, so group separators
        // and currency symbols are accepted. For example, "1.234,50" gives 1234.50 under an
        // Italian culture. Zero and negative amounts are rejected.
        if (!decimal.TryParse(NewPaymentAmountText, NumberStyles.Any, CultureInfo.CurrentCulture, out var amount) || amount <= 0)
        {
            NewPaymentError = "Importo non valido.";
            return;
        }

        DateOnly? dueDate = null;
        // The due date is optional: blank text leaves it null, but non-blank text must match
        // dd/MM/yyyy.
        if (!string.IsNullOrWhiteSpace(NewPaymentDueDateText))
        {
            if (!DateOnly.TryParseExact(NewPaymentDueDateText, "dd/MM/yyyy",
                    null, DateTimeStyles.None, out var parsed))
            { NewPaymentError = "Data scadenza non valida (gg/mm/aaaa)."; return; }
            dueDate = parsed;
        }

        DateOnly? paidDate = null;
        // The paid-date text is parsed only when the payment is marked as already paid. Otherwise
        // it is ignored and PaymentDate stays null.
        if (NewPaymentAlreadyPaid)
        {
            if (!DateOnly.TryParseExact(NewPaymentPaidDateText, "dd/MM/yyyy",
                    null, DateTimeStyles.None, out var parsed))
            { NewPaymentError = "Data incasso non valida (gg/mm/aaaa)."; return; }
            paidDate = parsed;
        }

        NewPaymentError = null;
        var result = await _sender.Send(new AddInvoicePaymentCommand(
            Id,
            NewPaymentMethodCode,
            amount,
            DueDate:        dueDate,
            Iban:           NewPaymentIban,
            BankName:       NewPaymentBankName,
            PaymentDate:    paidDate,
            Details:        NewPaymentDetails,
            CashRegisterName: NewPaymentCashRegister), ct);

        if (result.IsError) { NewPaymentError = result.FirstError.Description; return; }

        // The form is closed before the reload.
        IsAddingPayment = false;
        await ReloadAsync(ct);
    }

    [RelayCommand]
    private async Task ApplyTemplateAsync(CancellationToken ct)
    {
        // With no template chosen, the command does nothing and leaves ErrorMessage as it was.
        if (SelectedTemplate is null) return;

        // Parse gross total from display (strip currency suffix)
        var raw = GrossTotal.Split(' ')[0].Replace('.', ',');
        // The total is recovered from the display text: the part before the first space, with '.'
        // replaced by ','. For example, "1220.00 EUR" becomes "1220,00", which is 1220.00 under a
        // comma-decimal culture. An unparsable or non-positive value stops with an error.
        if (!decimal.TryParse(raw, NumberStyles.Any, CultureInfo.CurrentCulture, out var grossTotal) || grossTotal <= 0)
        { ErrorMessage = "Impossibile determinare il totale fattura."; return; }

        // An issue date that does not parse falls back to today instead of failing.
        if (!DateOnly.TryParseExact(IssueDate, "dd/MM/yyyy", null, DateTimeStyles.None, out var issueDate))
            issueDate = DateOnly.FromDateTime(DateTime.Today);

        // The template code, the gross total and the issue date are the only inputs used to build
        // the payment entries.
        var entries = PaymentTemplateService.Generate(SelectedTemplate.Code, grossTotal, issueDate);

        ErrorMessage = null;
        // The generated entries replace every existing payment on the invoice rather than being
        // appended to them.
        var result = await _sender.Send(new ReplaceInvoicePaymentsCommand(Id, entries), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    // ── Line edit commands ─────────────────────────────────────────────────────

    [RelayCommand]
    private void StartAddLine()
    {
        var next = Lines.Count > 0 ? Lines.Max(l => l.LineNumber) + 1 : 1;
        var invoiceId = Id;
        // The form reports back through callbacks: saving closes it and reloads with
        // CancellationToken.None, while cancelling only closes it.
        AddLineForm  = new AddInvoiceLineFormViewModel(
            _sender,
            _modules,
            invoiceId,
            next,
            onSaved: async () =>
            {
                IsAddingLine = false;
                AddLineForm  = null;
                await ReloadAsync(CancellationToken.None);
            },
            onCancel: () =>
            {
                IsAddingLine = false;
                AddLineForm  = null;
            });
        IsAddingLine = true;
    }

    [RelayCommand]
    private void StartEditLine(InvoiceLineRowViewModel row)
    {
        var invoiceId = Id;
        // The edit form starts from the row's DTO and uses the same close-and-reload callbacks as
        // the add form.
        EditLineForm  = new EditInvoiceLineFormViewModel(
            _sender,
            invoiceId,
            row.Dto,
            onSaved: async () =>
            {
                IsEditingLine = false;
                EditLineForm  = null;
                await ReloadAsync(CancellationToken.None);
            },
            onCancel: () =>
            {
                IsEditingLine = false;
                EditLineForm  = null;
            });
        IsEditingLine = true;
    }

    [RelayCommand]
    private async Task RemoveLineAsync(int lineNumber, CancellationToken ct)
    {
        ErrorMessage = null;
        // The line is identified by its line number, not by its position in Lines.
        var result = await _sender.Send(new RemoveInvoiceLineCommand(Id, lineNumber), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        await ReloadAsync(ct);
    }

    // ── Send to SDI ────────────────────────────────────────────────────────────

    [RelayCommand]
    private async Task MarkReadyToSendAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        // Only on success is the old XSD message cleared and the invoice reloaded. A failure
        // leaves both untouched.
        var result = await _sender.Send(new MarkInvoiceReadyToSendCommand(Id), ct);
        if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }
        XsdValidationMessage = null; // clear stale validation result
        await ReloadAsync(ct);
    }

    [RelayCommand]
    private async Task ValidateXsdAsync(CancellationToken ct)
    {
        // All three outputs are reset first, so a result from an earlier run never shows next to a
        // new one.
        ErrorMessage        = null;
        XsdValidationMessage = null;
        XsdValidationSuccess = false;

        // When no XML is loaded, it is generated and the invoice is reloaded before validation. If
        // generation fails, validation is not attempted.
        if (XmlContent is null)
        {
            var genResult = await _sender.Send(new GenerateInvoiceXmlCommand(Id), ct);
            if (genResult.IsError)
            {
                ErrorMessage = genResult.FirstError.Description;
                return;
            }
            await ReloadAsync(ct);
        }

        // Validation runs against the invoice id. Its failure goes to XsdValidationMessage, not
        // ErrorMessage, with XsdValidationSuccess driving the success or failure state.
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

    [RelayCommand]
    private async Task SendToSdiAsync(CancellationToken ct)
    {
        // Nothing is changed or sent unless the user confirms the dialog.
        var confirm = await _dialog.ShowConfirmAsync(
            "Invia allo SDI",
            $"Vuoi inviare la fattura {Number} allo SDI tramite Fattura Lorrenix? L'operazione non è reversibile.",
            new DialogOptions { ButtonSet = DialogButtonSet.OkCancel, OkText = "Invia", CancelText = "Annulla" },
            ct);
        if (!confirm.Confirmed) return;

        ErrorMessage       = null;
        SendOutcomeText    = null;
        // Sending passes null as the second argument, whereas SaveToFolderAsync passes "Folder".
        var result = await _sender.Send(new SendInvoiceCommand(Id, null), ct);
        if (result.IsError)
        {
            ErrorMessage    = result.FirstError.Description;
            // On failure, ErrorMessage gets the first error, while SendOutcomeText summarises the
            // whole error list through FormatErrorOutcome.
            SendOutcomeText = FormatErrorOutcome(result.Errors);
            return;
        }

        var outcome = result.Value;
        // The outcome text is set before the reload.
        SendOutcomeText = FormatSuccessOutcome(outcome);
        await ReloadAsync(ct);
    }

    [RelayCommand]
    private async Task SaveToFolderAsync(CancellationToken ct)
    {
        ErrorMessage = null;
        // Uses the same send command as SaveToFolderAsync with "Folder" as the second argument. On
        // success, no reload is done and only an OK-only notice is shown, whose result is not
        // used.
        var result = await _sender.Send(new SendInvoiceCommand(Id, "Folder"), ct);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        await _dialog.ShowConfirmAsync(
            "File salvato",
            $"L'XML della fattura {Number} è stato salvato nella cartella configurata.",
            new DialogOptions { ButtonSet = DialogButtonSet.Ok },
            ct);
    }
}
