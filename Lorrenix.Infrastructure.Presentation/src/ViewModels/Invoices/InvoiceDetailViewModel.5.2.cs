using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Common.Interfaces;
using Lorrenix.Application.Common.Interfaces.Email;
using Lorrenix.Application.Common.Models;
using Lorrenix.Application.Customers.Commands.CreateOrUpdateCustomer;
using Lorrenix.Application.Customers.Commands.DeleteCustomer;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries.GetCustomerById;
using Lorrenix.Application.Customers.Queries.GetCustomers;
using Lorrenix.Application.Customers.Queries.GetPaymentMethods;
using Lorrenix.Application.Invoices.Commands.AcceptOrRejectInvoice;
using Lorrenix.Application.Invoices.Commands.AddBolloVirtualeLine;
using Lorrenix.Application.Invoices.Commands.AddInvoiceLine;
using Lorrenix.Application.Invoices.Commands.AddPaymentToInvoice;
using Lorrenix.Application.Invoices.Commands.CancelInvoice;
using Lorrenix.Application.Invoices.Commands.CreateDraftInvoice;
using Lorrenix.Application.Invoices.Commands.MarkInvoiceAsDelivered;
using Lorrenix.Application.Invoices.Commands.MarkInvoiceAsReadyToSend;
using Lorrenix.Application.Invoices.Commands.RemoveInvoiceLine;
using Lorrenix.Application.Invoices.Commands.SendToSdi;
using Lorrenix.Application.Invoices.Commands.UpdateInvoiceLine;
using Lorrenix.Application.Invoices.Commands.UpdateInvoicePayments;
using Lorrenix.Application.Invoices.Commands.UpdateInvoiceWithholdingReason;
using Lorrenix.Application.Invoices.Commands.UpdateThirdPartyFinalCustomer;
using Lorrenix.Application.Invoices.Commands.ValidateXsd;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries.GetInvoiceDetail;
using Lorrenix.Application.Invoices.Queries.GetInvoices;
using Lorrenix.Application.Invoices.Queries.GetLatestSdiTransmission;
using Lorrenix.Application.Invoices.Queries.GetPaymentOptions;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Invoices.Templates;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;
using Semi.Avalonia;
using ErrorOr;
using Lorrenix.Infrastructure.Invoice.Xml;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel(
    IMediator mediator,
    INotificationService notificationService,
    ICustomerPickerItemFactory customerPickerItemFactory,
    ISdiSettingsPort sdiSettingsPort,
    ISdiTransmissionPort sdiTransmissionPort,
    ISdiNotificationReader sdiNotificationReader,
    IXsdValidationService xsdValidationService,
    SdiInvoiceFileName sdiFileName,
    IInvoiceTemplateCatalog templateCatalog,
    Company company,
    IEmailSettingsGateway emailSettingsGateway,
    IEmailSendingGateway emailSendingGateway,
    IInvoiceFolderService invoiceFolderService,
    IInvoiceSmartFolderService? invoiceSmartFolderService,
    IInvoiceFolderPickerService? invoiceFolderPickerService,
    IFolderOpener folderOpener,
    IXmlExportRecordRepository xmlExportRecordRepository,
    IXmlAlterationDetector xmlAlterationDetector)
    : ViewModelBase, IDisposable
{
    #region withholding, rivalsa and net payable editing state

    [ObservableProperty]
    private string _editWithholdingReason;

    [ObservableProperty]
    private string? _bolloRitenutaError;

    [ObservableProperty]
    private bool _isEditingRivalsa;

    [ObservableProperty]
    private bool _editApplyRivalsa;

    [ObservableProperty]
    private RivalsaTipoCassaOption? _editRivalsaTipoCassa;

    [ObservableProperty]
    private string _editRivalsaRate;

    [ObservableProperty]
    private VatRateOption _editRivalsaVatRate;

    [ObservableProperty]
    private bool _editRivalsaSubjectToWt;

    [ObservableProperty]
    private string? _rivalsaError;

    [ObservableProperty]
    private bool _isEditingFromNetPayable;

    [ObservableProperty]
    private string _editTargetNetPayable;

    [ObservableProperty]
    private string? _fromNetPayableError;

    #endregion

    #region status

    partial void OnStatusChanged(InvoiceStatus value)
    {
        OnPropertyChanged(nameof(CanMarkReady));
        OnPropertyChanged(nameof(IsReadyToSend));
        OnPropertyChanged(nameof(CanMarkDelivered));
        OnPropertyChanged(nameof(CanAcceptReject));
        OnPropertyChanged(nameof(CanCancel));
        OnPropertyChanged(nameof(IsDraft));
        OnPropertyChanged(nameof(IsEditable));
    }

    #endregion

    #region invoice number editing

    /// <summary>Toggles the inline editor for the invoice number; no effect on a <see cref="IsLocked"/> invoice.</summary>
    [RelayCommand]
    private void StartEditNumber()
    {
        if (IsLocked)
        {
            return;
        }

        // A missing number pre-fills the editor with "0", which SaveNumberAsync then rejects as
        // below 1 unless the user types a valid value.
        EditNumber = (Number ?? 0).ToString();
        IsEditingNumber = true;
    }

    /// <summary>Closes the invoice-number editor without saving.</summary>
    [RelayCommand]
    private void CancelEditNumber()
    {
        IsEditingNumber = false;
    }

    /// <summary>Validates and persists the edited invoice number, then refreshes the detail; a decline or failure leaves the number unchanged.</summary>
    [RelayCommand]
    private async Task SaveNumberAsync(CancellationToken cancellationToken)
    {
        if (Id is null)
        {
            return;
        }

        int newNumber;
        string? error = null;

        const string invalid = "Il numero deve essere un intero positivo (≥ 1).";
        // Leading and trailing spaces are trimmed before parsing; a null or non-numeric entry, or
        // one beyond the int range, fails TryParse and gets the same message as zero or a negative
        // number.
        string? numberError = int.TryParse(EditNumber?.Trim(), out newNumber) ? null : invalid;

        if (numberError is not null)
        {
            error = numberError;
        }
        else if (newNumber < 1)
        {
            error = invalid;
        }
        else if (await DeclineResetAsync(cancellationToken))
        {
            // The _isLoading flag is raised around closing the editor so that property-change
            // handlers which skip work while loading do not treat the close as a user edit; it is
            // lowered right after, as the early return leaves no finally to do it.
            _isLoading = true;
            IsEditingNumber = false;
            _isLoading = false;
            return;
        }

        NumberError = error;
        if (error is not null)
        {
            return;
        }

        ErrorOr<InvoiceDetailDto> result = await mediator.SendAsync<
            UpdateInvoiceNumberRequest, ErrorOr<InvoiceDetailDto>>(new UpdateInvoiceNumberRequest { InvoiceId = Id.Value, Number = newNumber });

        if (result.IsError)
        {
            NotifyError(result);
            return;
        }

        // ApplyDetail and the editor close run with _isLoading set, so the values pushed from the
        // saved detail are not taken for fresh edits; the finally clears the flag even if
        // ApplyDetail throws.
        _isLoading = true;
        try
        {
            ApplyDetail(result.Value);
            IsEditingNumber = false;
        }
        finally
        {
            _isLoading = false;
        }

        // The list cache is invalidated only after a successful save; a failed save returns
        // earlier and leaves the cached list as it was.
        InvalidateInvoiceListCache();

        // The info message is shown only when no child advance was redeemed for the new number and
        // the invoice uses an advance of that style; a successful redemption shows nothing here.
        if (!await TryRedeemInvoiceChildAdvanceAsync(newNumber, cancellationToken).ConfigureAwait(false)
         && UsesAnyInvoice1StyleAdvance())
        {
            NotifyInfo("Il nuovo numero non rientra in alcun conguaglio: nessun riscatto, nessun nuovo acconto generato a questo salvataggio. Nessuna azione richiesta, l'operazione è andata a buon fine.");
        }

        // The flag is cleared after the redemption attempt, so a later customer save on this
        // invoice no longer counts the earlier redemption change.
        _childDocRedemptionsChanged = false;

        await RefreshInvoiceFolderAfterNumberSaveAsync().ConfigureAwait(false);
    }

    #endregion

    #region issue date editing

    /// <summary>
    /// Toggles the inline editor for the issue date (the "Data di emissione" field above the tabs);
    /// no effect on a <see cref="IsLocked"/> invoice, and a no-op when the detail is not loaded (standalone mode, no selected invoice).
    /// </summary>
    [RelayCommand]
    private void StartEditIssueDate()
    {
        if (IsLocked || !IssueDate.HasValue)
        {
            return;
        }

        EditIssueDate = IssueDate.Value;
        IsEditingIssueDate = true;
    }

    /// <summary>Closes the issue-date editor without saving.</summary>
    [RelayCommand]
    private void CancelEditIssueDate()
    {
        IsEditingIssueDate = false;
    }

    /// <summary>Validates and persists the edited issue date, then refreshes the number, status, and the sent flag; a decline or failure leaves the storia with no history entry, mirroring <see cref="SaveNumberAsync"/>.</summary>
    [RelayCommand]
    private async Task SaveIssueDateAsync(CancellationToken cancellationToken)
    {
        if (Id is null)
        {
            return;
        }

        string? newError = EditIssueDate is null ? "La data di emissione è obbligatoria." : null;

        // Both confirmations are asked only when a date is present, and the advance-specific one
        // is skipped once the reset dialog has been declined, because || short-circuits.
        if (newError is null && (await DeclineResetAsync(cancellationToken) || await DeclineIssueDateChangeInFatturaAdvanceAsync(cancellationToken)))
        {
            _isLoading = true;
            IsEditingIssueDate = false;
            _isLoading = false;
            return;
        }

        IssueDateError = newError;
        if (newError is not null)
        {
            return;
        }

        // EditIssueDate is non-null here, since a null value set newError and returned above.
        ErrorOr<InvoiceDetailDto> result = await mediator.SendAsync<
            UpdateInvoiceIssueDateRequest, ErrorOr<InvoiceDetailDto>>(new UpdateInvoiceIssueDateRequest { InvoiceId = Id.Value, IssueDate = EditIssueDate!.Value });

        if (result.IsError)
        {
            NotifyError(result);
            return;
        }

        _isLoading = true;
        try
        {
            ApplyDetail(result.Value);
            IsEditingIssueDate = false;
        }
        finally
        {
            _isLoading = false;
        }

        InvalidateInvoiceListCache();

        // The message names the folder path only when the sent XML was actually rewritten; a null
        // or empty path gives the plain confirmation.
        string? sentPath = await AutoSaveSentXmlToFolderIfApplicableAsync().ConfigureAwait(false);

        string message = string.IsNullOrEmpty(sentPath)
            ? "Data di emissione aggiornata."
            : $"Data di emissione aggiornata, XML inviato aggiornato in '{sentPath}'.";

        NotifyInfo(message);

        // The XML folder attribute is adjusted before the folder refresh, so the refresh shows the
        // corrected date.
        await FixInvoicesDateXmlFolderAttributeAsync().ConfigureAwait(false);
        await RefreshInvoiceFolderAfterNumberSaveAsync().ConfigureAwait(false);
    }

    /// <summary>Closes the customer editor in the header without saving.</summary>
    [RelayCommand]
    private void CancelEditCustomer()
    {
        IsEditingCustomer = false;
    }

    #endregion

    #region customer editing

    partial void OnSelectedCustomerChanged(CustomerPickerItem? value)
    {
        if (value is null)
        {
            return;
        }

        CustomerDto dto = value.Dto;

        IsCompany = dto.Type == CustomerType.COMPANY;
        TempFirstName = dto.PersonName?.FirstName;
        TempLastName = dto.PersonName?.LastName;
        TempCompanyName = dto.CompanyName;
        TempFiscalCode = dto.BillingInfo?.FiscalCode;
        TempVatId = dto.BillingInfo?.VatNumber;

        // The legal address is preferred, with the first address of any type as fallback; with no
        // addresses at all, street, postal code and city become empty and the country defaults to
        // "IT".
        AddressDto? address = dto.Addresses.FirstOrDefault(address => address.Type == AddressType.LEGAL) ?? dto.Addresses.FirstOrDefault();

        TempStreet = address?.Street ?? string.Empty;
        TempStreetNumber = address?.StreetNumber;
        TempPostalCode = address?.PostalCode ?? string.Empty;
        TempCity = address?.City ?? string.Empty;
        TempProvince = address?.Province;
        TempAddressCountry = address?.Country ?? "IT";
        // A primary mail contact wins over any other mail contact; with none, the email stays
        // null.
        TempEmail = dto.Contacts.FirstOrDefault(contact => contact.Type == ContactType.MAIL && contact.IsPrimary)?.Value
                 ?? dto.Contacts.FirstOrDefault(contact => contact.Type == ContactType.MAIL)?.Value;
        TempSdiCode = dto.BillingInfo?.SdiCode;
        TempPecAddress = dto.BillingInfo?.PecAddress;
    }

    /// <summary>Toggles the inline editor for the customer; no effect on a locked invoice (or, standalone, with no customer selected). On opening it resolves the full customer by id, in the background, to pre-fill the form (the copied DTO is a partial projection).</summary>
    [RelayCommand]
    private async Task StartEditCustomer(CancellationToken cancellationToken)
    {
        // The editor opens only for an unlocked invoice whose selected customer has an id;
        // otherwise the command does nothing.
        if (IsLocked || !Customers.TryGetId(SelectedCustomer, out int customerId))
        {
            return;
        }

        IsEditingCustomer = true;
        _customerFormBusy = true;

        try
        {
            // The lookup runs on a thread-pool thread, and the form stays marked busy until the
            // finally block, whatever the outcome.
            ErrorOr<CustomerDetailDto> result = await Task.Run(async () =>
                                                await mediator.SendAsync<GetCustomerByIdQuery, ErrorOr<CustomerDetailDto>>(new GetCustomerByIdQuery { CustomerId = customerId }, cancellationToken),
                                                cancellationToken);

            // If the user cancelled the editor while the lookup ran, its result is dropped so an
            // already-closed form is not filled in.
            if (!IsEditingCustomer)
            {
                return;
            }

            if (result.IsError)
            {
                NotifyError(result);
                IsEditingCustomer = false;
                return;
            }

            TempFirstName = result.Value.FirstName;
            TempLastName = result.Value.LastName;
            TempCompanyName = result.Value.CompanyName;
            TempFiscalCode = result.Value.FiscalCode;
            TempVatId = result.Value.VatId;

            AddressDto? address = result.Value.Addresses.FirstOrDefault(address => address.Type == AddressType.LEGAL) ?? result.Value.Addresses.FirstOrDefault();

            TempStreet = address?.Street ?? string.Empty;
            TempStreetNumber = address?.StreetNumber;
            TempPostalCode = address?.PostalCode ?? string.Empty;
            TempCity = address?.City ?? string.Empty;
            TempProvince = address?.Province;
            TempAddressCountry = address?.Country ?? EditCustomerCountries.DefaultIsoCode;
            TempEmail = result.Value.Contacts.FirstOrDefault(contact => contact.Type == ContactType.MAIL && contact.IsPrimary)?.Value
                     ?? result.Value.Contacts.FirstOrDefault(contact => contact.Type == ContactType.MAIL)?.Value;
            TempSdiCode = result.Value.SdiCode;
            TempPecAddress = result.Value.PecAddress;
        }
        catch (OperationCanceledException)
        {
            // Cancellation closes the editor quietly, with no error notification.
            IsEditingCustomer = false;
        }
        finally
        {
            _customerFormBusy = false;
        }
    }

    /// <summary>Validates and persists the edited customer via the mediator, back-links and reconciles the selection, and closes the editor on success; on a save failure it keeps the editor open with the entered form and shows the notification. On an invoice standalone back-links the profile (its Fiscali / Società data and, when on file, residence), or &#91;without a profile&#93; detaches the customer; on a bill back-links the counterparty on the bill — which, under an ambiguous profile-only counterparty, edits the profile's customer data (the bill holds the profile key regardless of the answer).</summary>
    /// <remarks>On an invoice-with-Fattura-Anticipi invoice, or when another Fattura di Anticipi invoice reads this invoice's customer by copy, applying a counterparty change from the customer editor is declined after the confirmation dialog (same pattern as <see cref="SaveNumberAsync"/>); on a bill a declined customer edit is still applied without decreasing the residual credit of already-emitted invoices.</remarks>
    [RelayCommand]
    private async Task SaveCustomerAsync(CancellationToken cancellationToken)
    {
        if (Id is null)
        {
            return;
        }

        // A null id makes the command create a new customer rather than update one.
        int? existingId = Customers.TryGetId(SelectedCustomer, out int id) ? id : null;

        CreateOrUpdateCustomerCommand command = new()
        {
            CustomerId = existingId,
            Type = IsCompany ? CustomerType.COMPANY : CustomerType.INDIVIDUAL,
            IsActive = true,
            FirstName = TempFirstName,
            LastName = TempLastName,
            CompanyName = TempCompanyName,
            FiscalCode = TempFiscalCode,
            VatId = TempVatId,
            Street = TempStreet ?? string.Empty,
            StreetNumber = TempStreetNumber,
            PostalCode = TempPostalCode ?? string.Empty,
            City = TempCity ?? string.Empty,
            Province = TempProvince,
            Country = string.IsNullOrWhiteSpace(TempAddressCountry) ? EditCustomerCountries.DefaultIsoCode : TempAddressCountry,
            Email = TempEmail,
            SdiCode = TempSdiCode,
            PecAddress = TempPecAddress
        };

        // Changes are checked for advance consequences only on an invoice with advance that has
        // references or a redemption change not yet saved.
        bool applyChanges = InvoiceType == InvoiceType.INVOICE_WITH_ADVANCE && (InvoiceFatturaAnticipi?.HasReferences == true || _childDocRedemptionsChanged);

        // In this case the save is skipped entirely and only an informational message is shown;
        // the editor stays open.
        if (applyChanges && BillOwnsCounterparty() && InvoiceAdvanceCounterpartyRefHasData())
        {
            NotifyInfo("La fattura riferisce al proprio documento: nessuna modifica al cliente, nessun cambio di sostituto, riscatto o nuovo acconto; eventuali modifiche ad altri campi saranno salvate, in questo caso. Sono accettate tutte le altre modifiche, e si può emettere la fattura regolarmente. Nessuna azione richiesta, l'operazione è andata a buon fine.");
            return;
        }

        if (applyChanges)
        {
            // Declining either confirmation returns before anything is persisted, leaving the
            // editor open with the entered form.
            if (await DeclineChildInvoiceChangeAsync(cancellationToken, $"Con questa fattura vengono richiamati dei documenti per un riscatto.{Environment.NewLine}Se si modifica il cliente, non si potranno più riscattare gli emessi in precedenza.{Environment.NewLine}In questa nuova fattura verranno ignorati eventuali riscatti indicati.{Environment.NewLine}Nessuna azione richiesta, l'operazione è andata a buon fine."))
            {
                return;
            }

            if (await DeclineBillChangeAsync(cancellationToken))
            {
                return;
            }
        }

        _customerFormBusy = true;

        try
        {
            // A failed save returns through the finally, which clears the busy flag; the editor
            // stays open so the input is kept.
            ErrorOr<int> saveResult = await mediator.SendAsync<CreateOrUpdateCustomerCommand, ErrorOr<int>>(command, cancellationToken);

            if (saveResult.IsError)
            {
                NotifyError(saveResult);
                return;
            }

            // Back-link AND reload within the same gate: the async gap before this could let a concurrent
            // save (Save/Register) insert a profile or rebind the selection — or, under an edit lock, free
            // it (CascadeDeleteInvoicesBoundToProfile) — and this blind link then attach a STALE customer to
            // a fresh profile, or bind a cascade-deleted profile. Re-read: the freeing now wins and the link
            // is skipped; a concurrent grant (unlock re-adding a profile for the freed customer) is taken up.
            _customerFormBusy = true;

            // The saved customer id comes from the command result, so a newly created customer is
            // linked by its fresh id.
            int customerId = saveResult.Value;

            try
            {
                ErrorOr<InvoiceDetailDto?> status = await BackLinkCustomerFromInvoiceAsync(customerId, cancellationToken);

                // A concurrent create/link already attached this customer to a profile — the link was
                // refused, so reload from the authoritative profile state (no notification: we didn't
                // change anything ourselves). IsStandalone reads _hasProfile, which the 'Managed'
                // apply updated locally before this refresh.
                if (status is { IsError: false, Value: null })
                {
                    await LoadDataAsync(cancellationToken);

                    return;
                }

                // An error from the back-link is shown, but the selection is still reattached and
                // the editor still closes.
                if (status.IsError)
                {
                    NotifyError(status);
                }

                // When the saved customer cannot be attached to the current picker selection, the
                // whole detail is reloaded to resync.
                if (!AttachSelectedCustomer(customerId, CustomerPickerOption.SavedSelectionName(command.FirstName, command.LastName)))
                {
                    await LoadDataAsync(cancellationToken);
                }
            }
            finally
            {
                _customerFormBusy = false;
            }

            // Only advance-affecting saves mark the form as touched and may create a child
            // document.
            if (applyChanges)
            {
                FormTouched = true;

                CreateChildDocAfterChangeIfNeeded();
            }

            // The advance credit is recomputed on every successful save, not only
            // advance-affecting ones.
            await RecomputeAdvanceCreditFromDetailAsync();
        }
        catch (OperationCanceledException)
        {
            // No notification: a cancelled refresh isn't the invoice edit failing — the open
            // notification-error lifetime is 10s and would overwrite a concurrent deliberate message.
            return;
        }
        finally
        {
            _customerFormBusy = false;
        }

        // Reached only after a save with no error, no cancellation and no reload shortcut; every
        // earlier return leaves the editor open.
        IsEditingCustomer = false;
    }

    #endregion
}
