/*
 * Holds the observable state behind one invoice's detail screen and loads it from the application
 * layer. LoadAsync sends an invoice query through the sender, passes a successful result to
 * PopulateFrom, then fetches the company profile to set DefaultSenderKey. Many boolean flags are
 * computed from Status or from whether a nullable display string is set, and the UI reads these
 * flags to show panels and actions. NotifyPropertyChangedFor attributes re-raise a dependent flag
 * whenever its source property changes. LoadAsync keeps Id, IsLoading and ErrorMessage updated as
 * it runs.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain.Invoices;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Licensing.Entitlements;
using Synaptrix;
using Lifter.Core.Dialog;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    private readonly IFatturaHtmlService _htmlService;
    private readonly IFatturaPreviewService _previewService;
    private readonly Lorrenix.Application.Modules.IModuleRegistry _modules;

    /// <summary>
    /// Stores each dependency as given. There are no null checks, so a null argument only fails
    /// when that service is first used.
    /// </summary>
    public InvoiceDetailViewModel(
        ISender sender,
        IDialogService dialog,
        IFatturaHtmlService htmlService,
        IFatturaPreviewService previewService,
        Lorrenix.Application.Modules.IModuleRegistry modules)
    {
        _sender = sender;
        _dialog = dialog;
        _htmlService = htmlService;
        _previewService = previewService;
        _modules = modules;
    }

    /// <summary>
    /// Text fields start as string.Empty so bindings never receive null. The nullable fields use
    /// null to mean absent, and the Has* flags test for that.
    /// </summary>
    [ObservableProperty] private string _id = string.Empty;
    [ObservableProperty] private string _number = string.Empty;
    [ObservableProperty] private string _customerId = string.Empty;
    [ObservableProperty] private string _issueDate = string.Empty;
    [ObservableProperty] private string _currency = string.Empty;
    [ObservableProperty] private string _taxableAmount = string.Empty;
    [ObservableProperty] private string _totalVat = string.Empty;
    [ObservableProperty] private string _grossTotal = string.Empty;
    [ObservableProperty] private string _netPayable = string.Empty;
    [ObservableProperty] private InvoiceType _type;
    [ObservableProperty] private InvoiceStatus _status;
    [ObservableProperty] private string? _description;
    /// <summary>
    /// HasXml checks only for null, so an empty XmlContent string still counts as having XML.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasXml))] private string? _xmlContent;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSdiTracking))] private string? _sdiLastStato;
    [ObservableProperty] private string? _sdiLastMessage;
    [ObservableProperty] private string? _sdiFileName;
    [ObservableProperty] private string? _sdiLastUpdatedAt;
    [ObservableProperty] private string? _sdiLastSyncedAt;
    // Non-null when there are stamp events to show in the breakdown panel.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStampBreakdown))] private string? _stampBreakdownDisplay;
    // Non-null when there are ritenuta events to show in the breakdown panel.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasWithholdingBreakdown))] private string? _withholdingBreakdownDisplay;
    // Non-null when there are rivalsa events to show in the breakdown panel.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsaBreakdown))] private string? _rivalsaBreakdownDisplay;
    [ObservableProperty] private string? _supplierDisplayName;
    [ObservableProperty] private string? _customerDisplayName;

    /// <summary>
    /// The collection instance never changes, so bindings keep working while rows are added or
    /// removed in place.
    /// </summary>
    public ObservableCollection<InvoiceLineRowViewModel> Lines { get; } = new();

    [ObservableProperty] private bool _isAddingLine;
    [ObservableProperty] private AddInvoiceLineFormViewModel? _addLineForm;

    [ObservableProperty] private bool _isEditingLine;
    [ObservableProperty] private EditInvoiceLineFormViewModel? _editLineForm;

    [ObservableProperty] private bool _isEditingNumber;
    [ObservableProperty] private string _numberEditText = string.Empty;

    [ObservableProperty] private bool _isEditingIssueDate;
    [ObservableProperty] private string _issueDateEditText = string.Empty;

    public ObservableCollection<PaymentRowViewModel> Payments { get; } = new();

    /// <summary>
    /// Both lists come from shared static sources, so every view model returns the same instances.
    /// </summary>
    public IReadOnlyList<PaymentTemplateOption> Templates => PaymentTemplateService.AllTemplates;
    public IReadOnlyList<PaymentMethodOption> PaymentMethods => PaymentRowViewModel.AllMethods;

    [ObservableProperty] private PaymentTemplateOption? _selectedTemplate;

    [ObservableProperty] private bool _isAddingPayment;
    /// <summary>
    /// A new payment form starts with the "BankTransfer" method code and empty amount and date
    /// text.
    /// </summary>
    [ObservableProperty] private string _newPaymentMethodCode = "BankTransfer";
    [ObservableProperty] private string _newPaymentAmountText = string.Empty;
    [ObservableProperty] private string _newPaymentDueDateText = string.Empty;
    [ObservableProperty] private string _newPaymentPaidDateText = string.Empty;
    [ObservableProperty] private string? _newPaymentIban;
    [ObservableProperty] private string? _newPaymentBankName;
    [ObservableProperty] private bool _newPaymentAlreadyPaid;
    [ObservableProperty] private string? _newPaymentDetails;
    [ObservableProperty] private string? _newPaymentCashRegister;
    [ObservableProperty] private string? _newPaymentError;

    public ObservableCollection<CustomerPickerItem> Customers { get; } = new();

    [ObservableProperty] private bool _isEditingCustomer;
    [ObservableProperty] private CustomerPickerItem? _selectedCustomer;
    [ObservableProperty] private string _customerSearchText = string.Empty;

    // Form cliente-intestatario: tipo + campi persona/azienda.
    [ObservableProperty] private bool _isCompany;
    /// <summary>
    /// Party fields start null. IsCompany selects which of them apply to the customer being
    /// entered.
    /// </summary>
    [ObservableProperty] private string? _tempVatId;
    [ObservableProperty] private string? _tempFiscalCode;
    [ObservableProperty] private string? _tempCompanyName;
    [ObservableProperty] private string? _tempFirstName;
    [ObservableProperty] private string? _tempLastName;

    // Sede legale.
    [ObservableProperty] private string _tempCountryCode = "IT";
    /// <summary>
    /// Street, postal code and city start as empty strings, while street number and province start
    /// null. Two separate fields default to "IT": TempCountryCode for the party and
    /// TempAddressCountry for the address.
    /// </summary>
    [ObservableProperty] private string? _tempStreet = string.Empty;
    [ObservableProperty] private string? _tempStreetNumber;
    [ObservableProperty] private string? _tempPostalCode = string.Empty;
    [ObservableProperty] private string? _tempCity = string.Empty;
    [ObservableProperty] private string? _tempProvince;
    [ObservableProperty] private string? _tempAddressCountry = "IT";

    // Recapiti cliente.
    [ObservableProperty] private string? _tempEmail;
    [ObservableProperty] private string? _tempSdiCode;
    [ObservableProperty] private string? _tempPecAddress;

    /// <summary>
    /// These are plain fields, not observable properties, so assigning them raises no change
    /// notification.
    /// </summary>
    private PartySnapshotDto? _currentCustomerSnapshot;
    private bool _customersLoaded;
    private InvoiceDto? _currentDto;

    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isLoading;

    // Default-sender key from the company profile, so the send button can
    // adapt to the transport in use. Null until the company has been loaded.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderSender))]
    [NotifyPropertyChangedFor(nameof(IsApiSender))]
    [NotifyPropertyChangedFor(nameof(IsFatturaLorrenixSender))]
    private string? _defaultSenderKey;

    /// <summary>
    /// The key is compared by exact, case-sensitive string. For example, "folder" matches none of
    /// the three flags. A null key counts as FatturaLorrenix, so that button shows before the
    /// company loads or when the profile has no key.
    /// </summary>
    public bool IsFolderSender => DefaultSenderKey == "Folder";
    public bool IsApiSender => DefaultSenderKey == "FatturaElettronicaApi";
    public bool IsFatturaLorrenixSender => DefaultSenderKey == "FatturaLorrenix" || DefaultSenderKey is null;

    [ObservableProperty] private string? _xsdValidationMessage;
    [ObservableProperty] private bool _xsdValidationSuccess;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSendOutcome))] private string? _sendOutcomeText;

    /// <summary>
    /// Set as soon as SendOutcomeText holds any non-null text, including an empty string.
    /// </summary>
    public bool HasSendOutcome => SendOutcomeText is not null;

    // Stamp indicator for the detail header.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStamp))]
    private string? _stampDisplay;

    public bool HasXml => XmlContent is not null;
    /// <summary>
    /// True when any of the three SDI fields has text. Unlike HasXml, an empty string counts as
    /// absent here.
    /// </summary>
    public bool HasSdiTracking =>
        !string.IsNullOrEmpty(SdiLastStato) ||
        !string.IsNullOrEmpty(SdiFileName) ||
        !string.IsNullOrEmpty(SdiLastMessage);

    /// <summary>
    /// Each breakdown flag only checks its display string for null, so the panels show whenever a
    /// string has been assigned.
    /// </summary>
    public bool HasStampBreakdown => StampBreakdownDisplay is not null;
    public bool HasWithholdingBreakdown => WithholdingBreakdownDisplay is not null;
    public bool HasRivalsaBreakdown => RivalsaBreakdownDisplay is not null;

    public bool HasStamp => StampDisplay is not null;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasWithholding))]
    private string? _withholdingDisplay;

    public bool HasWithholding => WithholdingDisplay is not null;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsa))]
    private string? _rivalsaDisplay;

    public bool HasRivalsa => RivalsaDisplay is not null;

    /// <summary>
    /// For example, with Draft status CanMarkReady, CanCancel, IsDraft and IsEditable are true.
    /// With ReadyToSend, IsReadyToSend, CanCancel and IsEditable are true. With Sent, only
    /// CanMarkDelivered is true. None of these flags carry a change-notification attribute in this
    /// class.
    /// </summary>
    public bool CanMarkReady => Status == InvoiceStatus.Draft;
    public bool IsReadyToSend => Status == InvoiceStatus.ReadyToSend;
    public bool CanMarkDelivered => Status == InvoiceStatus.Sent;
    public bool CanAcceptReject => Status == InvoiceStatus.Delivered;
    public bool CanCancel => Status is InvoiceStatus.Draft or InvoiceStatus.ReadyToSend;
    public bool IsDraft => Status == InvoiceStatus.Draft;
    public bool IsEditable => Status is InvoiceStatus.Draft or InvoiceStatus.ReadyToSend;

    // Inline edit of bollo / withholding.
    [ObservableProperty] private bool _isEditingBolloRitenuta;
    /// <summary>
    /// The rate is kept as raw text so the user's input stays as typed until it is parsed.
    /// </summary>
    [ObservableProperty] private bool _editApplyStamp;
    [ObservableProperty] private bool _editApplyWithholding;
    [ObservableProperty] private string _editWithholdingRate = string.Empty;
    [ObservableProperty] private WithholdingTypeOption? _editWithholdingType;
    [ObservableProperty] private string _editWithholdingReason = string.Empty;
    [ObservableProperty] private string? _bolloRitenutaError;

    /// <summary>
    /// Option lists are read once when the view model is built and exposed for the pickers.
    /// </summary>
    public IReadOnlyList<WithholdingTypeOption> WithholdingTypeOptions { get; } = WithholdingTypeOption.All;

    // Rivalsa INPS inline edit (separately from bollo/ritenuta so
    // the user can adjust one without touching the others).
    [ObservableProperty] private bool _isEditingRivalsa;
    [ObservableProperty] private bool _editApplyRivalsa;
    [ObservableProperty] private string _editRivalsaRate = string.Empty;
    [ObservableProperty] private RivalsaTipoCassaOption? _editRivalsaTipoCassa;
    [ObservableProperty] private bool _editRivalsaSubjectToWt;
    /// <summary>
    /// First throws InvalidOperationException if ItalianVatConstants.Rates has no entry equal to
    /// 22, which would make construction fail.
    /// </summary>
    [ObservableProperty] private VatRateOption? _editRivalsaVatRate =
        ItalianVatConstants.Rates.First(r => r.Rate == 22m);
    [ObservableProperty] private string? _rivalsaError;

    public IReadOnlyList<RivalsaTipoCassaOption> RivalsaTipoCassaOptions { get; } = RivalsaTipoCassaOption.All;
    public IReadOnlyList<VatRateOption> RivalsaVatRateOptions { get; } = ItalianVatConstants.Rates;

    // "Determina da netto a pagare": ricalcolo a partire dal netto a pagare
    // digitato dall'utente.
    [ObservableProperty] private bool _isEditingFromNetPayable;
    /// <summary>
    /// The target net payable is kept as raw text, and FromNetPayableError holds any message shown
    /// for it.
    /// </summary>
    [ObservableProperty] private string _editTargetNetPayable = string.Empty;
    [ObservableProperty] private string? _fromNetPayableError;

    /// <summary>
    /// Loads the invoice with the given id and sets the sender key. Exceptions from Send, including
    /// cancellation through ct, go to the caller after the finally block runs.
    /// </summary>
    public async Task LoadAsync(string invoiceId, CancellationToken ct)
    {
        // Id is set before the query runs, so it holds the requested id even when loading fails.
        Id = invoiceId;
        IsLoading = true;
        // Any error from an earlier load is cleared before this attempt.
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetInvoiceByIdQuery(invoiceId), ct);
            if (result.IsError)
            {
                // Only the first error is shown. The return skips PopulateFrom and the company
                // query, so fields from any earlier load stay as they were.
                ErrorMessage = result.FirstError.Description;
                return;
            }

            PopulateFrom(result.Value);

            // The company is queried only after the invoice has been populated. A failure here
            // does not undo that.
            var companyResult = await _sender.Send(
                new Lorrenix.Application.Companies.Queries.GetCompanyQuery(),
                ct);
            // Company errors are ignored, so DefaultSenderKey keeps its previous value, or null on
            // a first load.
            if (!companyResult.IsError)
            {
                // If the company value is null, the key becomes null, and IsFatturaLorrenixSender
                // then becomes true.
                DefaultSenderKey = companyResult.Value?.DefaultSenderKey;
            }
        }
        finally
        {
            // The finally block resets IsLoading on every path: success, an early return after an
            // error, or an exception.
            IsLoading = false;
        }
    }
}
