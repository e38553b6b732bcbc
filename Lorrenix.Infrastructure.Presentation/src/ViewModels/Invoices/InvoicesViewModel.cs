/*
 * Runs the invoices page. The constructor builds twelve month cards, selects the current month and
 * starts loading the current year. Changing the year reloads the cards. Each load takes a new
 * `_loadVersion` number, and only the newest load may fill the cards or turn off `IsLoading`. When
 * an invoice is picked in a card, the card calls `OnMonthInvoiceSelected`, which clears the other
 * cards' selections and opens a detail ViewModel. `NewInvoice` swaps the panel for a create form;
 * when that form saves, the year is reloaded and the new invoice is selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lifter.Core.Dialog;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.Modules;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// Top-level ViewModel for the invoices page.
/// Year navigation → twelve month cards
/// → optional detail / create panel shown by <see cref="ShowDetailPanel"/>.
/// </summary>
public partial class InvoicesViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IDialogService _dialog;
    private readonly IFatturaHtmlService _htmlService;
    private readonly IFatturaPreviewService _previewService;
    private readonly string _companyId;
    private readonly IModuleRegistry _modules;
    /// <summary>
    /// Incremented at the start of each `LoadByYearAsync`. A load whose captured number no longer
    /// matches is stale and drops its result. For example, if the year is clicked twice quickly,
    /// load 1 finishes after load 2 has started, sees 1 != 2 and returns without touching the
    /// cards.
    /// </summary>
    private int _loadVersion;

    public IReadOnlyList<InvoiceMonthViewModel> Months { get; }

    // ── Year / driving selection ──────────────────────────────────────────────

    [ObservableProperty]
    private int _selectedYear = DateTime.Now.Year;

    [ObservableProperty]
    private InvoiceMonthViewModel? _selectedMonth;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    // ── Detail / create panel ─────────────────────────────────────────────────

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel))]
    private InvoiceDetailViewModel? _invoiceDetail;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDetailPanel))]
    private bool _isCreatingInvoice;

    [ObservableProperty]
    private CreateInvoiceFormViewModel? _createForm;

    /// <summary>
    /// Both backing fields notify this property, so the view re-reads it whenever the detail or the
    /// create state changes.
    /// </summary>
    public bool ShowDetailPanel => InvoiceDetail is not null || IsCreatingInvoice;

    public InvoicesViewModel(
        ISender sender,
        IDialogService dialog,
        IFatturaHtmlService htmlService,
        IFatturaPreviewService previewService,
        string companyId,
        IModuleRegistry modules)
    {
        _sender = sender;
        _dialog = dialog;
        _htmlService = htmlService;
        _previewService = previewService;
        _companyId = companyId;
        _modules = modules;

        // The month numbers are 1 to 12, so `Months[i]` is month i+1; the index below and the
        // `MonthNumber` lookup in `LoadByYearAsync` depend on this.
        Months = Enumerable.Range(1, 12)
            .Select(m => new InvoiceMonthViewModel(m, OnMonthInvoiceSelected))
            .ToList();

        // `DateTime.Now.Month` is 1–12, so subtracting 1 always gives a valid index; for example,
        // March gives `Months[2]`.
        SelectedMonth = Months[DateTime.Now.Month - 1];

        // A constructor cannot await, so the load is started and its task discarded; errors during
        // it surface through `ErrorMessage`.
        _ = LoadByYearAsync(CancellationToken.None);
    }

    // ── Commands ──────────────────────────────────────────────────────────────

    [RelayCommand]
    private void PreviousYear() => SelectedYear--;

    [RelayCommand]
    private void NextYear() => SelectedYear++;

    /// <summary>Dismisses the detail/create panel, returning to month selection.</summary>
    [RelayCommand]
    private void GoBack()
    {
        // Clears the highlighted invoice in every card so that no card still shows a selection
        // once the panel closes.
        foreach (var m in Months) m.SelectedInvoice = null;
        InvoiceDetail = null;
        IsCreatingInvoice = false;
        CreateForm = null;
    }

    /// <summary>
    /// The generated setter calls this after `SelectedYear` changes, for example from
    /// `PreviousYear` or `NextYear`. Rapid changes start overlapping loads, which the version check
    /// resolves.
    /// </summary>
    partial void OnSelectedYearChanged(int value) => _ = LoadByYearAsync(CancellationToken.None);

    // ── Month-cell selection callback ─────────────────────────────────────────

    private void OnMonthInvoiceSelected(InvoiceListItemViewModel? item)
    {
        // A null item means a card was deselected; only the detail is cleared, and the create
        // state is left as it is.
        if (item is null)
        {
            InvoiceDetail = null;
            return;
        }

        // Single-selection across all months
        foreach (var m in Months)
            if (!ReferenceEquals(m.SelectedInvoice, item))
                m.SelectedInvoice = null;

        // Opening a detail leaves create mode, so the panel shows only one of the two.
        IsCreatingInvoice = false;
        CreateForm = null;
        // The detail is assigned at once inside `LoadDetailAsync` and filled in later; this call
        // is not awaited.
        _ = LoadDetailAsync(item.Id, CancellationToken.None);
    }

    // ── Create new invoice ────────────────────────────────────────────────────

    [RelayCommand]
    private void NewInvoice()
    {
        // Clear any detail/create in flight before swapping over
        foreach (var m in Months) m.SelectedInvoice = null;
        InvoiceDetail = null;

        // `onSaved` closes the form and awaits the reload so that the cards hold the new invoice.
        // It then selects the first card containing that id. If no card has it, for example
        // because its issue date falls in another year, nothing is selected.
        CreateForm = new CreateInvoiceFormViewModel(
            _sender,
            companyId: _companyId,
            onSaved: async invoiceId =>
            {
                IsCreatingInvoice = false;
                CreateForm = null;
                await LoadByYearAsync(CancellationToken.None);

                // Try to surface the newly-created invoice in its month card.
                foreach (var m in Months)
                {
                    var match = m.Invoices.FirstOrDefault(i => i.Id == invoiceId);
                    if (match is null) continue;
                    SelectedMonth = m;
                    m.SelectedInvoice = match;
                    return;
                }
            },
            onCancel: () =>
            {
                IsCreatingInvoice = false;
                CreateForm = null;
            });

        // Set after `CreateForm` exists, so the panel never shows create mode without a form.
        IsCreatingInvoice = true;
        // Customers load in the background while the form is already visible.
        _ = CreateForm.LoadCustomersAsync(CancellationToken.None);
    }

    // ── Load by year ──────────────────────────────────────────────────────────

    [RelayCommand]
    private async Task LoadByYearAsync(CancellationToken ct)
    {
        // The captured version is compared after the await and again in `finally`.
        var version = ++_loadVersion;
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            var result = await _sender.Send(new GetInvoicesByYearQuery(_companyId, SelectedYear), ct);
            // A newer load has started; its results take precedence.
            if (version != _loadVersion) return;
            // Only the first error's description is shown.
            if (result.IsError) { ErrorMessage = result.FirstError.Description; return; }

            // Invoices are grouped by issue month. The year filter is applied by the query, not
            // here.
            var byMonth = result.Value
                .GroupBy(dto => dto.IssueDate.Month)
                .ToDictionary(
                    g => g.Key,
                    g => g.Select(dto => new InvoiceListItemViewModel(dto)).ToList());

            foreach (var month in Months)
            {
                // Months with no invoices get an empty list, so items from a previously shown year
                // are replaced instead of left behind.
                var items = byMonth.TryGetValue(month.MonthNumber, out var list)
                    ? list
                    : new List<InvoiceListItemViewModel>();
                month.Populate(items);
            }
        }
        finally
        {
            // Runs on error, cancellation or exception; the latest load turns the indicator off.
            if (version == _loadVersion) IsLoading = false;
        }
    }

    // ── Load detail ───────────────────────────────────────────────────────────

    public async Task OpenInvoiceAsync(string invoiceId, CancellationToken ct = default)
        => await LoadDetailAsync(invoiceId, ct);

    /// <summary>
    /// A fresh detail ViewModel is made on each call and assigned before loading, so the panel
    /// opens immediately and a later selection replaces the earlier one.
    /// </summary>
    private async Task LoadDetailAsync(string invoiceId, CancellationToken ct)
    {
        var detail = new InvoiceDetailViewModel(_sender, _dialog, _htmlService, _previewService, _modules);
        InvoiceDetail = detail;
        await detail.LoadAsync(invoiceId, ct);
    }
}
