/*
 * View model for one invoice's detail screen, holding observable header values, SDI tracking text,
 * preformatted breakdown strings, and the state for editing lines, payments, the customer,
 * stamp/withholding, rivalsa and a net-payable target. LoadAsync is the entry point: it sends
 * GetInvoiceByIdQuery through the injected sender, passes the returned DTO to PopulateFrom, and
 * then queries the company to set DefaultSenderKey. Many read-only booleans are computed from
 * other properties. The NotifyPropertyChangedFor attributes raise change events for these booleans
 * when their source property is set, so bound views refresh.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Domain;
using Lorrenix.Domain.Invoices;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Dispatches queries. LoadAsync uses it for both the invoice lookup and the company lookup,
    /// and each call returns an ErrorOr result rather than throwing on a domain error.
    /// </summary>
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    private readonly IFatturaHtmlService _htmlService;
    private readonly IFatturaPreviewService _previewService;
    private readonly IModuleRegistry _modules;

    // ─── Editable invoice header fields ──────────────────────────────────

    [ObservableProperty] private string _id = string.Empty;
    [ObservableProperty] private string _number = string.Empty;
    [ObservableProperty] private string _customerId = string.Empty;
    [ObservableProperty] private InvoiceType _type;
    [ObservableProperty] private InvoiceStatus _status;
    /// <summary>
    /// Dates and amounts are stored as strings, so the view binds them as text and nothing here
    /// parses them.
    /// </summary>
    [ObservableProperty] private string _issueDate = string.Empty;
    [ObservableProperty] private string _currency = string.Empty;
    [ObservableProperty] private string? _description;
    [ObservableProperty] private string _taxableAmount = string.Empty;
    [ObservableProperty] private string _totalVat = string.Empty;
    [ObservableProperty] private string _grossTotal = string.Empty;
    [ObservableProperty] private string _netPayable = string.Empty;
    /// <summary>
    /// Setting XmlContent also raises HasXml. HasXml tests only for null, so an empty string still
    /// counts as having XML.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasXml))] private string? _xmlContent;

    // SDI tracking fields
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSdiTracking))] private string? _sdiLastStato;
    [ObservableProperty] private string? _sdiLastMessage;
    [ObservableProperty] private string? _sdiFileName;
    [ObservableProperty] private string? _sdiLastUpdatedAt;
    [ObservableProperty] private string? _sdiLastSyncedAt;

    // Pre-formatted breakdown strings
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStampBreakdown))] private string? _stampBreakdownDisplay;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasWithholdingBreakdown))] private string? _withholdingBreakdownDisplay;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsaBreakdown))] private string? _rivalsaBreakdownDisplay;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsaVatBreakdown))] private string? _rivalsaVatBreakdownDisplay;

    /// <summary>
    /// Lines is created once and never replaced, so bindings to the collection stay valid and
    /// contents change in place.
    /// </summary>
    public ObservableCollection<InvoiceLineRowViewModel> Lines { get; } = new();

    [ObservableProperty] private string? _supplierDisplayName;
    [ObservableProperty] private string? _customerDisplayName;

    // ─── Line editing ─────────────────────────────────────────────────────

    [ObservableProperty] private bool _isAddingLine;
    [ObservableProperty] private AddInvoiceLineFormViewModel? _addLineForm;
    [ObservableProperty] private bool _isEditingLine;
    [ObservableProperty] private EditInvoiceLineFormViewModel? _editLineForm;

    // ─── Inline number editing ────────────────────────────────────────────

    [ObservableProperty] private bool _isEditingNumber;
    [ObservableProperty] private string _numberEditText = string.Empty;
    [ObservableProperty] private bool _isEditingIssueDate;
    [ObservableProperty] private string _issueDateEditText = string.Empty;

    // ─── Payments (fatturazione elettronica) ──────────────────────────────

    /// <summary>
    /// Payment rows of the invoice.
    /// </summary>
    public ObservableCollection<PaymentRowViewModel> Payments { get; } = new();

    /// <summary>
    /// Templates and PaymentMethods forward shared static lists, so every instance exposes the same
    /// option objects.
    /// </summary>
    public IReadOnlyList<PaymentTemplateOption> Templates => PaymentTemplateService.AllTemplates;

    public IReadOnlyList<PaymentMethodOption> PaymentMethods => PaymentRowViewModel.AllMethods;

    [ObservableProperty] private PaymentTemplateOption? _selectedTemplate;

    [ObservableProperty] private bool _isAddingPayment;
    /// <summary>
    /// The new-payment form starts with the method code "BankTransfer" rather than an empty
    /// selection.
    /// </summary>
    [ObservableProperty] private string _newPaymentMethodCode = "BankTransfer";
    [ObservableProperty] private string? _newPaymentIban;
    [ObservableProperty] private string? _newPaymentBankName;
    [ObservableProperty] private bool _newPaymentAlreadyPaid;
    [ObservableProperty] private string? _newPaymentDetails;
    [ObservableProperty] private string? _newPaymentCashRegister;
    [ObservableProperty] private string _newPaymentAmountText = string.Empty;
    [ObservableProperty] private string _newPaymentDueDateText = string.Empty;
    [ObservableProperty] private string _newPaymentPaidDateText = string.Empty;
    [ObservableProperty] private string? _newPaymentError;

    // ─── Customer editing ─────────────────────────────────────────────────

    public ObservableCollection<CustomerPickerItem> Customers { get; } = new();

    [ObservableProperty] private bool _isEditingCustomer;
    [ObservableProperty] private CustomerPickerItem? _selectedCustomer;
    [ObservableProperty] private string _customerSearchText = string.Empty;
    [ObservableProperty] private bool _isCompany;
    [ObservableProperty] private string? _tempVatId;
    [ObservableProperty] private string? _tempFiscalCode;
    [ObservableProperty] private string? _tempCompanyName;
    [ObservableProperty] private string? _tempFirstName;
    [ObservableProperty] private string? _tempLastName;
    [ObservableProperty] private string? _tempStreetNumber;
    [ObservableProperty] private string? _tempProvince;
    /// <summary>
    /// Both the tax country and the address country of the temporary customer default to "IT". The
    /// string fields here start empty rather than null.
    /// </summary>
    [ObservableProperty] private string _tempCountryCode = "IT";
    [ObservableProperty] private string _tempStreet = string.Empty;
    [ObservableProperty] private string _tempPostalCode = string.Empty;
    [ObservableProperty] private string _tempCity = string.Empty;
    [ObservableProperty] private string _tempAddressCountry = "IT";
    [ObservableProperty] private string? _tempEmail;
    [ObservableProperty] private string? _tempSdiCode;
    [ObservableProperty] private string? _tempPecAddress;

    private PartySnapshotDto? _currentCustomerSnapshot;
    private bool _customersLoaded;

    // ─── Fiscal operations editing ────────────────────────────────────────

    private InvoiceDto? _currentDto;

    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isLoading;
    /// <summary>
    /// DefaultSenderKey drives three derived flags, and each assignment raises change events for
    /// all three.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderSender))]
    [NotifyPropertyChangedFor(nameof(IsApiSender))]
    [NotifyPropertyChangedFor(nameof(IsFatturaLorrenixSender))]
    private string? _defaultSenderKey;
    /// <summary>
    /// The sender flags compare exact, case-sensitive strings. A key such as "folder" matches none
    /// of them.
    /// </summary>
    public bool IsFolderSender => DefaultSenderKey == "Folder";
    /// <summary>True if the default configured sender is the Fatturazione Elettronica API sender.</summary>
    public bool IsApiSender => DefaultSenderKey == "FatturaElettronicaApi";
    /// <summary>
    /// A null key also selects this sender. It is therefore the flag in effect before LoadAsync
    /// fetches the company, and when the company query fails or returns no key.
    /// </summary>
    public bool IsFatturaLorrenixSender => DefaultSenderKey == "FatturaLorrenix" || DefaultSenderKey == null;
    [ObservableProperty] private string? _xsdValidationMessage;
    [ObservableProperty] private bool _xsdValidationSuccess;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSendOutcome))] private string? _sendOutcomeText;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStamp))] private string? _stampDisplay;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasWithholding))] private string? _withholdingDisplay;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsa))] private string? _rivalsaDisplay;

    // Inline edit of bollo + ritenuta
    [ObservableProperty] private bool _isEditingBolloRitenuta;
    [ObservableProperty] private bool _editApplyStamp;
    [ObservableProperty] private bool _editApplyWithholding;
    [ObservableProperty] private string _editWithholdingRate = string.Empty;
    [ObservableProperty] private Lorrenix.Infrastructure.Presentation.ViewModels.Companies.WithholdingTypeOption? _editWithholdingType;
    [ObservableProperty] private string _editWithholdingReason = string.Empty;
    [ObservableProperty] private string? _bolloRitenutaError;

    // Inline edit of rivalsa
    [ObservableProperty] private bool _isEditingRivalsa;
    [ObservableProperty] private bool _editApplyRivalsa;
    [ObservableProperty] private string _editRivalsaRate = string.Empty;
    /// <summary>
    /// The initializer picks the 22% entry from the shared rate list. First throws
    /// InvalidOperationException during construction if no entry has exactly that rate.
    /// </summary>
    [ObservableProperty] private VatRateOption? _editRivalsaVatRate =
        ItalianVatConstants.Rates.First(r => r.Rate == 22m);
    [ObservableProperty] private RivalsaTipoCassaOption? _editRivalsaTipoCassa;
    [ObservableProperty] private bool _editRivalsaSubjectToWt;
    [ObservableProperty] private string? _rivalsaError;

    // Inline calculation from net payable
    [ObservableProperty] private bool _isEditingFromNetPayable;
    [ObservableProperty] private string _editTargetNetPayable = string.Empty;
    [ObservableProperty] private string? _fromNetPayableError;

    /// <summary>
    /// WithholdingTypeOptions, RivalsaTipoCassaOptions and RivalsaVatRateOptions are bound to
    /// static lists. The selected edit values should be instances from these lists so that
    /// reference comparisons in pickers match.
    /// </summary>
    public IReadOnlyList<Lorrenix.Infrastructure.Presentation.ViewModels.Companies.WithholdingTypeOption> WithholdingTypeOptions { get; } =
        Lorrenix.Infrastructure.Presentation.ViewModels.Companies.WithholdingTypeOption.All;

    public IReadOnlyList<RivalsaTipoCassaOption> RivalsaTipoCassaOptions { get; } =
        RivalsaTipoCassaOption.All;

    public IReadOnlyList<VatRateOption> RivalsaVatRateOptions { get; } =
        ItalianVatConstants.Rates;

    /// <summary>
    /// True for any non-null XmlContent. Its change notification comes from the XmlContent
    /// attribute.
    /// </summary>
    public bool HasXml => XmlContent is not null;

    // SDI tracking derived properties
    public bool HasSdiTracking => !string.IsNullOrEmpty(SdiLastStato) || !string.IsNullOrEmpty(SdiFileName) || !string.IsNullOrEmpty(SdiLastMessage);

    // Breakdown-derived properties
    public bool HasStampBreakdown => StampBreakdownDisplay is not null;
    public bool HasWithholdingBreakdown => WithholdingBreakdownDisplay is not null;
    public bool HasRivalsaBreakdown => RivalsaBreakdownDisplay is not null;
    public bool HasRivalsaVatBreakdown => RivalsaVatBreakdownDisplay is not null;
    public bool HasSendOutcome => SendOutcomeText is not null;
    public bool HasStamp => StampDisplay is not null;
    public bool HasWithholding => WithholdingDisplay is not null;
    public bool HasRivalsa => RivalsaDisplay is not null;

    // Status-driven lifecycle command availability
    public bool CanMarkReady => Status == InvoiceStatus.Draft;
    public bool IsReadyToSend => Status == InvoiceStatus.ReadyToSend;
    public bool CanMarkDelivered => Status == InvoiceStatus.Sent;
    public bool CanAcceptReject => Status == InvoiceStatus.Delivered;
    /// <summary>
    /// CanCancel and IsEditable use the same test. Both are true only in Draft or ReadyToSend, so
    /// editing and cancelling end together once an invoice is sent.
    /// </summary>
    public bool CanCancel => Status is InvoiceStatus.Draft or InvoiceStatus.ReadyToSend;
    public bool IsDraft => Status == InvoiceStatus.Draft;
    public bool IsEditable => Status is InvoiceStatus.Draft or InvoiceStatus.ReadyToSend;

    /// <summary>
    /// The constructor only stores the injected services. It does not check them for null and does
    /// no loading; callers must invoke LoadAsync afterwards.
    /// </summary>
    public InvoiceDetailViewModel(
        ISender sender,
        IDialogService dialog,
        IFatturaHtmlService htmlService,
        IFatturaPreviewService previewService,
        IModuleRegistry modules)
    {
        _sender = sender;
        _dialog = dialog;
        _htmlService = htmlService;
        _previewService = previewService;
        _modules = modules;
    }

    /// <summary>
    /// Example: LoadAsync("42", ct) sets Id to "42", shows loading and clears any old error. It
    /// fetches the invoice, populates the fields, then fetches the company sender key, and finally
    /// always clears IsLoading.
    /// </summary>
    public async Task LoadAsync(string invoiceId, CancellationToken ct)
    {
        Id = invoiceId;
        // IsLoading is reset in the finally block, so a cancelled token or a thrown exception
        // during either Send still ends the loading state.
        IsLoading = true;
        // Clearing ErrorMessage first means a successful reload removes a message left by an
        // earlier failed load.
        ErrorMessage = null;
        try
        {
            var invoice = await _sender.Send(new GetInvoiceByIdQuery(invoiceId), ct);
            // On failure, only the first error's description is shown and the method returns
            // early. Previously displayed fields are left as they were, and DefaultSenderKey is
            // not refreshed.
            if (invoice.IsError)
            {
                ErrorMessage = invoice.FirstError.Description;
                return;
            }

            // The invoice is populated before the company lookup, so the invoice stays visible
            // even if the company query fails or is cancelled.
            PopulateFrom(invoice.Value);

            // Fetch the default sender kind of the company.
            var cmp = await _sender.Send(new Lorrenix.Application.Companies.Queries.GetCompanyQuery(), ct);
            // A company error is ignored. A null company value yields a null key, which
            // IsFatturaLorrenixSender treats as its sender.
            if (!cmp.IsError) DefaultSenderKey = cmp.Value?.DefaultSenderKey;
        }
        finally
        {
            IsLoading = false;
        }
    }
}
