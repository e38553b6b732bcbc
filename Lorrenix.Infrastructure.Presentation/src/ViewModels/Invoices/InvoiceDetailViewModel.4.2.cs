/*
 * Holds the bindable state for the invoice detail view: payment errors, the customer picker's
 * draft fields, the sender key, XSD validation results, the outcome of a send, fiscal summaries
 * and the stamp/withholding override editor. Each private field marked with ObservableProperty
 * gets a generated public property that raises change notifications. Fields that also carry
 * NotifyPropertyChangedFor raise notifications for the named computed properties whenever the
 * field changes, so bindings re-read those properties too.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using Lorrenix.Infrastructure.Presentation.ViewModels.Issuers;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel
{
    // ==================== Editing / New Payment ====================

    [ObservableProperty] private string _newPaymentError = string.Empty;

    // ==================== Customer Picker State ====================

    [ObservableProperty] private bool _isEditingCustomer;
    /// <summary>
    /// The draft customer fields start as empty strings rather than null, so bound text boxes show
    /// a blank value; the two country fields instead default to "IT".
    /// </summary>
    [ObservableProperty] private string _customerSearchText = string.Empty;
    [ObservableProperty] private CustomerPickerItem? _selectedCustomer;
    [ObservableProperty] private bool _isCompany;
    [ObservableProperty] private string _tempCountryCode = "IT";
    [ObservableProperty] private string _tempVatId = string.Empty;
    [ObservableProperty] private string _tempFiscalCode = string.Empty;
    [ObservableProperty] private string _tempCompanyName = string.Empty;
    [ObservableProperty] private string _tempFirstName = string.Empty;
    [ObservableProperty] private string _tempLastName = string.Empty;
    [ObservableProperty] private string _tempStreet = string.Empty;
    [ObservableProperty] private string _tempStreetNumber = string.Empty;
    [ObservableProperty] private string _tempPostalCode = string.Empty;
    [ObservableProperty] private string _tempCity = string.Empty;
    [ObservableProperty] private string _tempProvince = string.Empty;
    [ObservableProperty] private string _tempAddressCountry = "IT";
    [ObservableProperty] private string _tempEmail = string.Empty;
    [ObservableProperty] private string _tempSdiCode = string.Empty;
    [ObservableProperty] private string _tempPecAddress = string.Empty;
    /// <summary>
    /// The generated ErrorMessage and IsLoading properties are shared view-wide state, not tied to
    /// one section.
    /// </summary>
    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private bool _isLoading;

    // ==================== Re-delivery / Re-send Action State ====================

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderSender))]
    [NotifyPropertyChangedFor(nameof(IsApiSender))]
    [NotifyPropertyChangedFor(nameof(IsFatturaLorrenixSender))]
    private string _defaultSenderKey = IssuerSenderKeys.FatturaInFolder;

    // ==================== XSD Validation State ====================

    [ObservableProperty] private string? _xsdValidationMessage;
    /// <summary>
    /// Stored apart from the nullable message, so a null message can sit next to either flag value.
    /// </summary>
    [ObservableProperty] private bool _xsdValidationSuccess;

    // ==================== Action outcome (post-command success) ====================

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSendOutcome))]
    private string? _sendOutcomeText;

    // ==================== Phase 2.1 — fiscal blocks display ====================

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasStamp))]
    private string? _stampDisplay;

    /// <summary>
    /// Setting this also notifies HasWithholding, so views bound to that flag refresh along with
    /// the text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWithholding))]
    private string? _withholdingDisplay;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRivalsa))]
    private string? _rivalsaDisplay;

    // ==================== Phase 2.1 — override editor (Draft only) ====================

    [ObservableProperty] private bool _isEditingBolloRitenuta;
    [ObservableProperty] private bool _editApplyStamp;
    [ObservableProperty] private bool _editApplyWithholding;
    [ObservableProperty] private WithholdingTypeOption? _editWithholdingType;
    /// <summary>
    /// Kept as text, so the field shows "20,00" with a comma decimal separator, and nothing here
    /// checks that it parses as a number.
    /// </summary>
    [ObservableProperty] private string _editWithholdingRate = "20,00";
}
