using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia.Controls.Notifications;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Common.Interfaces.Persistence;
using Lorrenix.Application.Common.Interfaces.Sdi;
using Lorrenix.Application.Invoices.Actions.UpdateLastSdiStatus;
using Lorrenix.Application.Invoices.Actions.DeleteInvoiceLine;
using Lorrenix.Application.Invoices.Actions.UpdateInvoiceHeader;
using Lorrenix.Application.Invoices.Actions.UpdateInvoiceLine;
using Lorrenix.Application.Invoices.Detail;
using Lorrenix.Application.Invoices.Ferrari;
using Lorrenix.Application.Seller;
using Lorrenix.Contracts;
using Lorrenix.Domain;
using Lorrenix.Domain.SupportedValues;
using Lorrenix.Domain.ValueObjects;
using Lorrenix.Infrastructure.Presentation.Services.Invoices;
using Lorrenix.Infrastructure.Presentation.Services.Navigation;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Synaptrix.Core.WrappingResults;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Null means no XML is loaded; HasXml is derived from this, and the attribute raises its
    /// change notification whenever this field is set.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasXml))]
    private string? _xmlContent;

    /// <summary>Non null once the invoice is tracked at SDI (last known state).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSdiTracking))]
    private string? _sdiLastStato;

    [ObservableProperty] private string? _sdiLastMessage;
    [ObservableProperty] private string? _sdiFileName;

    /// <summary>The date/time SDI reported for its most recent notification. Distinct from
    /// <see cref="SdiLastSyncedAt"/>, which records when the status was last checked.</summary>
    [ObservableProperty] private string? _sdiLastUpdatedAt;

    /// <summary>When the SDI status was last refreshed; a staleness marker for the user, not
    /// SDI's own time for the event (see <see cref="SdiLastUpdatedAt"/>).</summary>
    [ObservableProperty] private string? _sdiLastSyncedAt;
    /// <summary>
    /// The four totals are non-nullable strings with no initializer here, so they must be assigned
    /// before the view binds, or the compiler's nullable warnings point at an unset value.
    /// </summary>
    [ObservableProperty] private string _taxableAmount;
    [ObservableProperty] private string _totalVat;
    [ObservableProperty] private string _grossTotal;
    [ObservableProperty] private string _netPayable;

    /// <summary>Breakdown label, or null if none applies.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasStampBreakdown))]
    private string? _stampBreakdownDisplay;

    /// <summary>Withholding-tax breakdown label, or null if none applies, so the view can
    /// show/hide it with a bool binding.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWithholdingBreakdown))]
    private string? _withholdingBreakdownDisplay;

    /// <summary>Rivalsa breakdown label, or null if none applies.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRivalsaBreakdown))]
    private string? _rivalsaBreakdownDisplay;
    [ObservableProperty] private string? _supplierDisplayName;
    [ObservableProperty] private string? _customerDisplayName;

    // Add-line form
    [ObservableProperty] private bool _isAddingLine;
    /// <summary>
    /// A null form pairs with IsAddingLine being false; keep the flag and the form set together so
    /// the view never shows an empty form.
    /// </summary>
    [ObservableProperty] private AddInvoiceLineFormViewModel? _addLineForm;

    /// <summary>
    /// Editing and adding lines use separate flags and forms, so the code alone does not stop both
    /// from being open at once.
    /// </summary>
    [ObservableProperty] private bool _isEditingLine;
    [ObservableProperty] private EditInvoiceLineFormViewModel? _editLineForm;

    // Quick-edit for header fields.
    [ObservableProperty] private bool _isEditingNumber;
    /// <summary>
    /// The edit texts start empty rather than null, so text bindings and parsing never receive
    /// null.
    /// </summary>
    [ObservableProperty] private string _numberEditText = "";

    [ObservableProperty] private bool _isEditingIssueDate;
    [ObservableProperty] private string _issueDateEditText = "";

    /// <summary>Payment template chosen from a fixed list rather than typed freely.</summary>
    [ObservableProperty] private PaymentTemplateOption? _selectedTemplate;

    // Inline add-payment form
    [ObservableProperty] private bool _isAddingPayment;
    /// <summary>
    /// The new-payment amount and dates are held as raw text and must be parsed and validated
    /// before a payment is built from them.
    /// </summary>
    [ObservableProperty] private string _newPaymentMethodCode = "";
    [ObservableProperty] private string _newPaymentAmountText = "";
    [ObservableProperty] private string _newPaymentDueDateText = "";
    [ObservableProperty] private string? _newPaymentIban;
    [ObservableProperty] private string? _newPaymentBankName;
    [ObservableProperty] private bool _newPaymentAlreadyPaid;
    /// <summary>
    /// The paid date only matters when NewPaymentAlreadyPaid is true.
    /// </summary>
    [ObservableProperty] private string _newPaymentPaidDateText = "";
    [ObservableProperty] private string? _newPaymentDetails;
    [ObservableProperty] private string? _newPaymentCashRegister;

    /// <summary>
    /// These flags only test for null, so an empty string still counts as present; set the source
    /// fields to null, not "", to hide a section.
    /// </summary>
    public bool HasXml => XmlContent is not null;
    public bool HasSdiTracking => SdiLastStato is not null;
    public bool HasStampBreakdown => StampBreakdownDisplay is not null;
    public bool HasWithholdingBreakdown => WithholdingBreakdownDisplay is not null;
    public bool HasRivalsaBreakdown => RivalsaBreakdownDisplay is not null;
}
