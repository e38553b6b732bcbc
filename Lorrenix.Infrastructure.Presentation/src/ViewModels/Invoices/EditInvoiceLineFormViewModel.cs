/*
 * Edits one existing invoice line. The constructor copies a line DTO into bindable fields.
 * SaveAsync checks the input locally, sends an UpdateInvoiceLineCommand through the injected
 * sender and, on success, awaits the onSaved callback. Cancel only runs the onCancel callback, so
 * closing the form is up to whoever supplied the callbacks. A 0% VAT rate makes a VAT nature
 * mandatory, and picking any non-zero rate clears a nature chosen earlier.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class EditInvoiceLineFormViewModel : ViewModelBase {
    private readonly Synaptrix.ISender _sender;
    private readonly string _invoiceId;
    private readonly Func<Task> _onSaved;
    private readonly Action _onCancel;

    /// <summary>
    /// Together with the invoice id, this tells the command which line to update.
    /// </summary>
    [ObservableProperty] private int _lineNumber;
    [ObservableProperty] private string _lineDescription = string.Empty;
    [ObservableProperty] private decimal _quantity = 1m;
    [ObservableProperty] private decimal _unitPrice;
    /// <summary>
    /// First throws if the rate list has no 22.00 entry, so building the view model would fail.
    /// </summary>
    [ObservableProperty]
    private VatRateOption _selectedVatRate = ItalianVatConstants.Rates.First(r => r.Rate == 22.00m);

    [ObservableProperty] private VatNatureOption? _selectedVatNature;
    [ObservableProperty] private string? _unitOfMeasure;
    [ObservableProperty] private decimal? _discountPercent;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isSaving;

    public IReadOnlyList<VatRateOption> VatRateOptions => ItalianVatConstants.Rates;
    public IReadOnlyList<VatNatureOption> VatNatureOptions => ItalianVatConstants.Natures;
    /// <summary>
    /// Read by the validation in SaveAsync. Bound UI learns of changes only through the
    /// notification raised in OnSelectedVatRateChanged.
    /// </summary>
    public bool IsVatNatureRequired => SelectedVatRate.Rate == 0m;

    /// <summary>
    /// For a non-zero rate the nature is cleared, so a stale nature code is not sent with, for
    /// example, a 22% rate. IsVatNatureRequired is computed, so it needs its own change
    /// notification.
    /// </summary>
    partial void OnSelectedVatRateChanged(VatRateOption value) {
        if (value.Rate != 0m) SelectedVatNature = null;
        OnPropertyChanged(nameof(IsVatNatureRequired));
    }

    public EditInvoiceLineFormViewModel(
        Synaptrix.ISender sender,
        string invoiceId,
        InvoiceLineDto dto,
        Func<Task> onSaved,
        Action onCancel) {
        _sender = sender;
        _invoiceId = invoiceId;
        _onSaved = onSaved;
        _onCancel = onCancel;

        // These are backing-field writes, so no property notifications and no
        // OnSelectedVatRateChanged hook run while the object is built.
        _lineNumber = dto.LineNumber;
        _lineDescription = dto.Description;
        _quantity = dto.Quantity;
        _unitPrice = dto.UnitPrice.Amount;
        _unitOfMeasure = dto.UnitOfMeasure;
        _discountPercent = dto.DiscountPercent;

        // A stored rate that is missing from the list, such as 7.5, falls back to 22%.
        _selectedVatRate = ItalianVatConstants.Rates.FirstOrDefault(r => r.Rate == dto.VatRate)
                           ?? ItalianVatConstants.Rates.First(r => r.Rate == 22.00m);

        if (dto.VatNature != null) {
            // An unknown nature code leaves the selection null, so a 0% line then fails validation
            // until a nature is picked.
            _selectedVatNature = ItalianVatConstants.Natures.FirstOrDefault(n => n.Code == dto.VatNature);
        }
    }

    [RelayCommand]
    private void Cancel() {
        _onCancel();
    }

    [RelayCommand]
    private async Task SaveAsync(CancellationToken ct) {
        ErrorMessage = null;

        if (string.IsNullOrWhiteSpace(LineDescription)) {
            ErrorMessage = "La descrizione è obbligatoria.";
            return;
        }
        if (IsVatNatureRequired && SelectedVatNature is null) {
            ErrorMessage = "Con aliquota 0% la Natura IVA è obbligatoria.";
            return;
        }

        IsSaving = true;
        try {
            // Description is trimmed, and a blank unit of measure is sent as null.
            var result = await _sender.Send(new UpdateInvoiceLineCommand(
                InvoiceId: _invoiceId,
                LineNumber: LineNumber,
                Description: LineDescription.Trim(),
                Quantity: Quantity,
                UnitPrice: UnitPrice,
                VatRate: SelectedVatRate.Rate,
                VatNature: SelectedVatNature?.Code,
                UnitOfMeasure: NullIfEmpty(UnitOfMeasure),
                DiscountPercent: DiscountPercent
            ), ct);

            // Only the first error is shown. onSaved is skipped, so the form stays open.
            if (result.IsError) {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            await _onSaved();
        }
        finally {
            IsSaving = false;
        }
    }

    /// <summary>
    /// For example, "  kg " becomes "kg", and "   " becomes null.
    /// </summary>
    private static string? NullIfEmpty(string? v) => string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}
