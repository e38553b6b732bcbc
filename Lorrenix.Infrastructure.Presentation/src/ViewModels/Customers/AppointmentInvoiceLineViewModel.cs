/*
 * Holds one editable invoice line made from an appointment: its description, unit price, VAT rate
 * and, for a zero rate, a VAT nature. The rate and nature are picked from the ItalianVatConstants
 * lists, and each change raises a notice for binding.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class AppointmentInvoiceLineViewModel : ObservableObject
{
    public AppointmentInvoiceLineViewModel(
        Guid appointmentId,
        string description,
        decimal unitPrice,
        decimal vatRate,
        bool isFromProduct,
        string? vatNatureCode = null)
    {
        AppointmentId = appointmentId;
        _description = description;
        _unitPrice = unitPrice;
        IsFromProduct = isFromProduct;
        // A rate that matches no option falls back to the 22% option, so SelectedVatRate is set to
        // an option after construction.
        _selectedVatRate = ItalianVatConstants.Rates.FirstOrDefault(r => r.Rate == vatRate) ?? ItalianVatConstants.Rates.First(r => r.Rate == 22m);
        // The nature stays null when no code is given or when the code matches no option.
        _selectedVatNature = vatNatureCode is not null
            ? ItalianVatConstants.Natures.FirstOrDefault(n => n.Code == vatNatureCode)
            : null;
    }

    public Guid AppointmentId { get; }
    public bool IsFromProduct { get; }

    public IReadOnlyList<VatRateOption> VatRateOptions => ItalianVatConstants.Rates;
    public IReadOnlyList<VatNatureOption> VatNatureOptions => ItalianVatConstants.Natures;
    public bool IsVatNatureRequired => SelectedVatRate.Rate == 0m;

    [ObservableProperty]
    private string _description;

    [ObservableProperty]
    private decimal _unitPrice;

    /// <summary>
    /// Also notifies IsVatNatureRequired, since that value is computed from this rate.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsVatNatureRequired))]
    private VatRateOption _selectedVatRate;

    [ObservableProperty]
    private VatNatureOption? _selectedVatNature;

    partial void OnSelectedVatRateChanged(VatRateOption value)
    {
        // Picking a non-zero rate clears any chosen nature, since a nature is asked for only at
        // 0%.
        if (value.Rate != 0m)
            SelectedVatNature = null;
    }
}
