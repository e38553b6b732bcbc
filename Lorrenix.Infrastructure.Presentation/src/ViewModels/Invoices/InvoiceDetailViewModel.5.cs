/*
 * Declares the observable state for one part of the invoice detail view model. The fields hold a
 * new payment being entered, a temporary copy of customer data being edited, loading and error
 * state, the default sender key, XSD validation results, send outcome and summary texts, and edit
 * flags for stamp and withholding. The CommunityToolkit source generator turns each field into a
 * public property that raises change notifications. Some fields also raise notifications for
 * dependent Has… properties.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.Enums;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    /// <summary>
    /// Starts as an empty string rather than null, so bindings and code reading it never see null
    /// before the user types.
    /// </summary>
    [ObservableProperty]
    private string _newPaymentDetails = "";

    [ObservableProperty]
    private string? _newPaymentCashRegister;

    [ObservableProperty]
    private string? _newPaymentError;

    // Customer editing properties
    [ObservableProperty]
    private bool _isEditingCustomer;

    /// <summary>
    /// With [NotNull], nullable analysis treats reads of this field as non-null even though its
    /// type allows null. The empty-string initial value keeps this true at startup.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private string? _customerSearchText = "";

    [ObservableProperty]
    private CustomerPickerItem? _selectedCustomer;

    [ObservableProperty]
    private bool _isCompany = true;

    [ObservableProperty]
    [NotNull]
    private string? _tempCountryCode = "";

    [ObservableProperty]
    private string? _tempVatId;

    [ObservableProperty]
    private string? _tempFiscalCode;

    [ObservableProperty]
    private string? _tempCompanyName;

    [ObservableProperty]
    private string? _tempFirstName;

    [ObservableProperty]
    private string? _tempLastName;

    [ObservableProperty]
    [NotNull]
    private string? _tempStreet = "";

    [ObservableProperty]
    private string? _tempStreetNumber;

    [ObservableProperty]
    [NotNull]
    private string? _tempPostalCode = "";

    [ObservableProperty]
    [NotNull]
    private string? _tempCity = "";

    [ObservableProperty]
    private string? _tempProvince;

    [ObservableProperty]
    [NotNull]
    private string? _tempAddressCountry = "";

    [ObservableProperty]
    private string? _tempEmail;

    [ObservableProperty]
    private string? _tempSdiCode;

    [ObservableProperty]
    private string? _tempPecAddress;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>
    /// Holds a SenderType name, starting at Folder. Each change also notifies IsFolderSender,
    /// IsApiSender and IsFatturaLorrenixSender so bindings to them refresh.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderSender))]
    [NotifyPropertyChangedFor(nameof(IsApiSender))]
    [NotifyPropertyChangedFor(nameof(IsFatturaLorrenixSender))]
    private string _defaultSenderKey = SenderType.Folder.ToString();

    [ObservableProperty]
    private string? _xsdValidationMessage;

    [ObservableProperty]
    private bool _xsdValidationSuccess;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSendOutcome))]
    private string? _sendOutcomeText;

    /// <summary>
    /// Setting any of these display texts also notifies its matching Has… property. Views bound to
    /// that flag therefore show or hide together with the text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasStamp))]
    private string? _stampDisplay;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWithholding))]
    private string? _withholdingDisplay;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasRivalsa))]
    private string? _rivalsaDisplay;

    [ObservableProperty]
    private bool _isEditingBolloRitenuta;

    [ObservableProperty]
    private bool _editApplyStamp;

    [ObservableProperty]
    private bool _editApplyWithholding;
}
