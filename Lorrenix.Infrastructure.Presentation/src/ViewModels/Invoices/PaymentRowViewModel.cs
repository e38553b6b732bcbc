/*
 * Backs one instalment row of an invoice's payment list. It shows formatted values from a
 * PaymentInfoDto and offers two inline forms, one to record collection (incasso) and one to edit,
 * plus removal. Opening either form closes the other. Both saves check the text input, send a
 * remove command for the instalment at the row's index, then send an add command with the new
 * values. If the add fails, the original values are added back. The onChanged callback is awaited
 * after a completed change or after such a restore. Display properties are get-only, so a row
 * shows new data only when it is rebuilt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.DTOs;
using Synaptrix;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class PaymentRowViewModel : ViewModelBase
{
    /// <summary>
    /// Sends the remove and add commands that every save and removal goes through.
    /// </summary>
    private readonly ISender _sender;
    private readonly string _invoiceId;
    /// <summary>
    /// Position of this instalment in the invoice's payments; every remove command targets it.
    /// </summary>
    private readonly int _index;
    private readonly Func<Task> _onChanged;
    /// <summary>
    /// Kept unformatted so RestoreOriginalAsync can add back the exact original values rather than
    /// the display strings.
    /// </summary>
    private readonly PaymentInfoDto _dto;

    // display readonly
    public string Method { get; }
    public string MethodLabel { get; }
    public string DueDateDisplay { get; }
    public string AmountDisplay { get; }
    public string Iban { get; }
    public string BankName { get; }
    public bool IsPaid { get; }
    public string? PaidDateDisplay { get; }
    public string? PaymentDetails { get; }
    public string? CashRegister { get; }

    /// <summary>
    /// AllMethods builds a new list on each read, so this also returns a fresh list each time.
    /// </summary>
    public IReadOnlyList<PaymentMethodOption> MethodOptions => AllMethods;

    // ── Incasso form ──────────────────────────────────────────────────────────
    [ObservableProperty] private bool _isIncassing;
    [ObservableProperty] private string _incassoPaidDateText = string.Empty;
    /// <summary>
    /// Starts on the first entry, Cash; StartIncassa sets it again from the row's own method.
    /// </summary>
    [ObservableProperty] private PaymentMethodOption _incassoSelectedMethod = AllMethods[0];
    [ObservableProperty] private string? _incassoDetails;
    [ObservableProperty] private string? _incassoCashRegister;
    [ObservableProperty] private string? _incassoError;

    // ── Edit form ─────────────────────────────────────────────────────────────
    [ObservableProperty] private bool _isEditing;
    [ObservableProperty] private string _editDueDateText = string.Empty;
    [ObservableProperty] private string _editAmountText = string.Empty;
    [ObservableProperty] private PaymentMethodOption _editSelectedMethod = AllMethods[0];
    [ObservableProperty] private string? _editIban;
    [ObservableProperty] private string? _editBankName;
    [ObservableProperty] private string? _editError;

    public PaymentRowViewModel(ISender sender, string invoiceId, int index, PaymentInfoDto dto, Func<Task> onChanged)
    {
        _sender = sender;
        _invoiceId = invoiceId;
        _index = index;
        _onChanged = onChanged;
        _dto = dto;

        Method = dto.Method.ToString();
        MethodLabel = ToLabel(dto.Method.ToString());
        // The em dash marks a missing due date; StartEdit and SaveIncassaAsync compare against
        // this same string.
        DueDateDisplay = dto.DueDate.HasValue ? dto.DueDate.Value.ToString("dd/MM/yyyy") : "—";
        // Two decimals with group separators in the current culture, a space, then the currency.
        // For example 1234.5 EUR gives "1,234.50 EUR" under en-US, and the save paths split on the
        // space to get the number back.
        AmountDisplay = $"{dto.Amount.Amount:N2} {dto.Amount.Currency}";
        Iban = dto.Iban;
        BankName = dto.BankName;
        // Paid status comes only from whether a paid date is present.
        IsPaid = dto.PaidDate.HasValue;
        PaidDateDisplay = dto.PaidDate.HasValue ? dto.PaidDate.Value.ToString("dd/MM/yyyy") : null;
        PaymentDetails = dto.PaymentDetails;
        CashRegister = dto.CashRegister;
    }

    // ── Incasso logic ─────────────────────────────────────────────────────────

    [RelayCommand]
    private void StartIncassa()
    {
        // Prefills today's date in the same format the save parses.
        IncassoPaidDateText = DateOnly.FromDateTime(DateTime.Today).ToString("dd/MM/yyyy");
        // Preselect the instalment's own method. A code absent from AllMethods falls back to Cash.
        IncassoSelectedMethod = AllMethods.FirstOrDefault(m => m.Code == Method) ?? AllMethods[0];
        IncassoDetails = null;
        IncassoCashRegister = null;
        IncassoError = null;
        // Closing the edit form keeps at most one form open; StartEdit does the reverse.
        IsEditing = false;
        IsIncassing = true;
    }

    /// <summary>
    /// Hides the form without clearing its fields; StartIncassa resets them the next time it opens.
    /// </summary>
    [RelayCommand]
    private void CancelIncassa() => IsIncassing = false;

    [RelayCommand]
    private async Task SaveIncassaAsync(CancellationToken ct)
    {
        // Only the exact day/month/year pattern is accepted, and the message asks for it.
        if (!DateOnly.TryParseExact(IncassoPaidDateText, "dd/MM/yyyy", null, DateTimeStyles.None, out var paidDate))
        {
            IncassoError = "Data non valida (gg/mm/aaaa).";
            return;
        }

        IncassoError = null;

        // Replace this payment: remove original, re-add as paid
        var removeResult = await _sender.Send(new RemoveInvoicePaymentCommand(_invoiceId, _index), ct);
        // Nothing has changed if the remove fails, so only the error is shown, with no restore and
        // no callback.
        if (removeResult.IsError) { IncassoError = removeResult.FirstError.Description; return; }

        // The amount is parsed back from the display string with the current culture that
        // formatted it. A row already paid is added back with no due date. Otherwise the displayed
        // due date is parsed back, and the em dash means none.
        var addResult = await _sender.Send(new AddInvoicePaymentCommand(
            _invoiceId,
            IncassoSelectedMethod.Code,
            decimal.Parse(AmountDisplay.Split(' ')[0], NumberStyles.Number, CultureInfo.CurrentCulture),
            IsPaid ? null : DueDateDisplay == "—" ? null : DateOnly.ParseExact(DueDateDisplay, "dd/MM/yyyy"),
            Iban,
            BankName,
            PaidDate: paidDate,
            PaymentDetails: IncassoDetails,
            CashRegister: IncassoCashRegister), ct);

        // The remove succeeded but the add failed, so the original is added back first. Then the
        // error is shown, and the callback runs because the list was modified.
        if (addResult.IsError) { await RestoreOriginalAsync(); IncassoError = addResult.FirstError.Description; await _onChanged(); return; }

        IsIncassing = false;
        await _onChanged();
    }

    // ── Edit logic ────────────────────────────────────────────────────────────

    [RelayCommand]
    private void StartEdit()
    {
        EditDueDateText = DueDateDisplay == "—" ? string.Empty : DueDateDisplay;
        // Takes the culture-formatted number, group separators included, which NumberStyles.Any in
        // SaveEditAsync accepts.
        EditAmountText = AmountDisplay.Split(' ')[0];
        EditSelectedMethod = AllMethods.FirstOrDefault(m => m.Code == Method) ?? AllMethods[0];
        EditIban = Iban;
        EditBankName = BankName;
        EditError = null;
        IsIncassing = false;
        IsEditing = true;
    }

    [RelayCommand]
    private void CancelEdit() => IsEditing = false;

    [RelayCommand]
    private async Task SaveEditAsync(CancellationToken ct)
    {
        // Rejects zero, negatives and unparseable text alike.
        if (!decimal.TryParse(EditAmountText, NumberStyles.Any, CultureInfo.CurrentCulture, out var amount) || amount <= 0)
        {
            EditError = "Importo non valido.";
            return;
        }

        DateOnly? dueDate = null;
        // A blank due date means none, while any other text must match the format.
        if (!string.IsNullOrWhiteSpace(EditDueDateText))
        {
            if (!DateOnly.TryParseExact(EditDueDateText, "dd/MM/yyyy", null, DateTimeStyles.None, out var parsed))
            {
                EditError = "Data scadenza non valida (gg/mm/aaaa).";
                return;
            }
            dueDate = parsed;
        }

        EditError = null;

        var removeResult = await _sender.Send(new RemoveInvoicePaymentCommand(_invoiceId, _index), ct);
        if (removeResult.IsError) { EditError = removeResult.FirstError.Description; return; }

        // Only method, amount, due date, IBAN and bank name are passed; paid date, details and
        // cash register are not.
        var addResult = await _sender.Send(new AddInvoicePaymentCommand(
            _invoiceId, EditSelectedMethod.Code, amount, dueDate, EditIban, EditBankName), ct);
        // Same recovery as the incasso save: the original is added back, then the error is shown
        // and the list is refreshed.
        if (addResult.IsError) { await RestoreOriginalAsync(); EditError = addResult.FirstError.Description; await _onChanged(); return; }

        IsEditing = false;
        await _onChanged();
    }

    [RelayCommand]
    private async Task RemoveAsync(CancellationToken ct)
    {
        // A failure here sets no error text and skips the callback.
        var result = await _sender.Send(new RemoveInvoicePaymentCommand(_invoiceId, _index), ct);
        if (result.IsError) return;
        await _onChanged();
    }

    // Re-adds this instalment with its original values after a failed replacement.
    private async Task RestoreOriginalAsync()
    {
        // CancellationToken.None lets the restore run even when the save's token was cancelled;
        // its result is not checked.
        await _sender.Send(new AddInvoicePaymentCommand(
            _invoiceId,
            Method,
            _dto.Amount.Amount,
            _dto.DueDate,
            _dto.Iban,
            _dto.BankName,
            PaidDate: _dto.PaidDate,
            PaymentDetails: _dto.PaymentDetails,
            CashRegister: _dto.CashRegister), CancellationToken.None);
    }

    // ── Static helpers ────────────────────────────────────────────────────────

    public static string ToLabel(string method) => method switch
    {
        "Cash" => "Contanti",
        "Cheque" => "Assegno",
        "BankCheque" => "Assegno circolare",
        "CashAtTreasury" => "Tesoreria",
        "BankTransfer" => "Bonifico",
        "PromissoryNote" => "Vaglia cambiario",
        "BankSlip" => "Bollettino bancario",
        "PaymentCard" => "Carta di pagamento",
        "Riba" => "Ri.Ba.",
        "DirectDebit" => "Domiciliazione",
        "SepaDirectDebit" => "SEPA Direct Debit",
        "SepaDirectDebitCore" => "SEPA DD Core",
        "SepaDirectDebitB2B" => "SEPA DD B2B",
        "PagoPA" => "PagoPA",
        _ => method
    };

    /// <summary>
    /// Index 0, Cash, is the fallback used by the field defaults and by both Start commands when a
    /// code is not listed. The codes match the cases in ToLabel.
    /// </summary>
    public static IReadOnlyList<PaymentMethodOption> AllMethods => [
        new("Cash","Contanti"), new("Cheque","Assegno"), new("BankCheque","Assegno circolare"),
        new("CashAtTreasury","Tesoreria"), new("BankTransfer","Bonifico"), new("PromissoryNote","Vaglia cambiario"),
        new("BankSlip","Bollettino bancario"), new("PaymentCard","Carta di pagamento"), new("Riba","Ri.Ba."),
        new("DirectDebit","Domiciliazione bancaria"), new("SepaDirectDebit","SEPA Direct Debit"),
        new("SepaDirectDebitCore","SEPA DD Core"), new("SepaDirectDebitB2B","SEPA DD B2B"),
        new("PagoPA","PagoPA")
    ];
}
