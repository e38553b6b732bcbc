/*
 * Holds the observable state of the invoice detail screen: the generated FatturaPA XML, the SDI
 * tracking fields, the totals and breakdown texts, and the flags and input text for inline editing
 * of lines, header fields and payments. Each [ObservableProperty] field gets a generated public
 * property that raises PropertyChanged. The Has* flags have no backing field and are recomputed
 * from a text property. They refresh because that property's field carries
 * NotifyPropertyChangedFor.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Abstractions;
using Lorrenix.Application.Invoices;
using Lorrenix.Domain.Invoices;
using Melronix.Core.Abstractions;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    /// <summary>
    /// FatturaPA XML del documento corrente. Vuoto se non ancora generato.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasXml))] private string? _xmlContent;

    /// <summary>
    /// True only when XmlContent is neither null nor "". Without NotifyPropertyChangedFor on
    /// _xmlContent, bindings to HasXml would keep showing a stale value.
    /// </summary>
    public bool HasXml => !string.IsNullOrEmpty(XmlContent);

    /// <summary>
    /// Stato sintetico attuale del tracking SDI (NOT_ACCEPTED, ACCEPTED, ...).
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSdiTracking))] private string? _sdiLastStato;

    /// <summary>
    /// Ultimo messaggio di risposta dal Sistema di Interscambio.
    /// </summary>
    [ObservableProperty] private string? _sdiLastMessage;

    /// <summary>
    /// Nome file Invoicetronic, utile per cross-reference (es. log API).
    /// </summary>
    [ObservableProperty] private string? _sdiFileName;

    /// <summary>
    /// Istante dell'ultimo aggiornamento locale del tracking.
    /// </summary>
    [ObservableProperty] private string? _sdiLastUpdatedAt;

    /// <summary>
    /// Quando abbiamo interrogato Invoicetronic per l'ultima volta.
    /// </summary>
    [ObservableProperty] private string? _sdiLastSyncedAt;

    /// <summary>
    /// Depends on SdiLastStato alone. Setting the message, file name or timestamps without a stato
    /// leaves this false.
    /// </summary>
    public bool HasSdiTracking => !string.IsNullOrEmpty(SdiLastStato);

    /// <summary>
    /// The totals are kept as text, so whoever sets them decides their formatting. Nothing here
    /// does arithmetic on them.
    /// </summary>
    [ObservableProperty] private string _taxableAmount;

    [ObservableProperty] private string _totalVat;

    [ObservableProperty] private string _grossTotal;

    [ObservableProperty] private string _netPayable;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasStampBreakdown))] private string? _stampBreakdownDisplay;

    /// <summary>
    /// Returns true for any non-empty breakdown text. The withholding, rivalsa and rivalsa VAT
    /// flags below follow the same pattern, each tied to its own display field.
    /// </summary>
    public bool HasStampBreakdown => !string.IsNullOrEmpty(StampBreakdownDisplay);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasWithholdingBreakdown))] private string? _withholdingBreakdownDisplay;
    public bool HasWithholdingBreakdown => !string.IsNullOrEmpty(WithholdingBreakdownDisplay);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsaBreakdown))] private string? _rivalsaBreakdownDisplay;
    public bool HasRivalsaBreakdown => !string.IsNullOrEmpty(RivalsaBreakdownDisplay);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasRivalsaVatBreakdown))] private string? _rivalsaVatBreakdownDisplay;
    public bool HasRivalsaVatBreakdown => !string.IsNullOrEmpty(RivalsaVatBreakdownDisplay);

    [ObservableProperty] private string? _supplierDisplayName;
    [ObservableProperty] private string? _customerDisplayName;

    // ============ Line inline editing ============

    [ObservableProperty] private bool _isAddingLine;
    /// <summary>
    /// The flag and the form are separate properties, and nothing here keeps them in step. Code
    /// that opens or closes the form must set both.
    /// </summary>
    [ObservableProperty] private AddInvoiceLineFormViewModel? _addLineForm;

    [ObservableProperty] private bool _isEditingLine;
    [ObservableProperty] private EditInvoiceLineFormViewModel? _editLineForm;

    // ============ Header field editing ============

    [ObservableProperty] private bool _isEditingNumber;
    /// <summary>
    /// The edit text is stored raw, and nothing in these properties parses or checks it.
    /// </summary>
    [ObservableProperty] private string _numberEditText;

    [ObservableProperty] private bool _isEditingIssueDate;
    [ObservableProperty] private string _issueDateEditText;

    [ObservableProperty] private PaymentTemplateOption? _selectedTemplate;

    // ============ Payment inline editing ============

    [ObservableProperty] private bool _isAddingPayment;
    /// <summary>
    /// The new-payment inputs, including the amount and the dates, are kept as unparsed strings.
    /// </summary>
    [ObservableProperty] private string _newPaymentMethodCode;

    [ObservableProperty] private string _newPaymentAmountText;

    [ObservableProperty] private string _newPaymentDueDateText;

    [ObservableProperty] private string? _newPaymentIban;

    [ObservableProperty] private string? _newPaymentBankName;

    [ObservableProperty] private bool _newPaymentAlreadyPaid;
    /// <summary>
    /// This text is separate from NewPaymentAlreadyPaid. Changing the flag does not clear it.
    /// </summary>
    [ObservableProperty] private string _newPaymentPaidDateText;
}
