/*
 * Builds an Italian-formatted invoicing dashboard for one company. The constructor fixes the
 * current year and month and starts the first load. LoadAsync sends two year queries through the
 * ISender: one for the current year and one for the year before. It turns the results into two
 * twelve-point monthly series and a set of revenue, VAT, withholding and stamp totals. When the
 * passive invoice cycle module is enabled, it then loads purchase costs and derives gross profit
 * from the revenue totals already stored.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Modules;
using Lorrenix.Application.PurchaseInvoices.Queries;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Dashboard;

public partial class DashboardViewModel : ViewModelBase
{
    /// <summary>
    /// Used both for the month label and for every currency string, so all displayed amounts follow
    /// Italian separators whatever the machine culture is.
    /// </summary>
    private static readonly CultureInfo ItCulture = CultureInfo.GetCultureInfo("it-IT");

    private readonly ISender _sender;
    private readonly string _companyId;
    private readonly int _currentYear;
    private readonly int _currentMonth;
    /// <summary>
    /// When no registry is supplied, the passive invoice cycle is treated as disabled, so the cost
    /// and profit figures keep their initial text.
    /// </summary>
    private readonly IModuleRegistry? _modules;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    // ---- Chart data ----
    [ObservableProperty]
    private IReadOnlyList<double> _currentYearMonthly = Array.Empty<double>();

    [ObservableProperty]
    private IReadOnlyList<double> _previousYearMonthly = Array.Empty<double>();

    public string CurrentMonthLabel { get; }
    public int ChartCurrentYear { get; }
    public int ChartPreviousYear { get; }

    // ---- KPI Mensili ----
    [ObservableProperty]
    private string _fatturatoNettoMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _fatturatoLordoMeseDisplay = "€ 0,00";

    // ---- KPI Fatturato Annuo ----
    [ObservableProperty]
    private string _fatturatoNettoAnnoDisplay = "€ 0,00";

    [ObservableProperty]
    private string _fatturatoLordoAnnoDisplay = "€ 0,00";

    // ---- KPI Imposte ----
    [ObservableProperty]
    private string _imposteMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _imposteAnnoDisplay = "€ 0,00";

    // ---- KPI Ritenute ----
    [ObservableProperty]
    private string _ritenuteMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _ritenuteAnnoDisplay = "€ 0,00";

    [ObservableProperty]
    private bool _hasRitenute;

    // ---- KPI Bolli ----
    [ObservableProperty]
    private string _bolliMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _bolliAnnoDisplay = "€ 0,00";

    [ObservableProperty]
    private bool _hasBolli;

    // ---- KPI Costi Fornitori (solo se modulo Passive Invoice Cycle abilitato) ----
    [ObservableProperty]
    private string _costiMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _costiAnnoDisplay = "€ 0,00";

    [ObservableProperty]
    private string _utileLordoMeseDisplay = "€ 0,00";

    [ObservableProperty]
    private string _utileLordoAnnoDisplay = "€ 0,00";

    [ObservableProperty]
    private bool _isPassiveInvoiceCycleEnabled;

    /// <summary>
    /// Raw gross revenue kept as decimals so LoadPurchaseCostKpiAsync can subtract costs without
    /// parsing the formatted strings.
    /// </summary>
    private decimal _fatturatoLordoMese;
    private decimal _fatturatoLordoAnno;

    public DashboardViewModel(ISender sender, string companyId, IModuleRegistry? modules = null)
    {
        _sender = sender;
        _companyId = companyId;
        _modules = modules;
        // Year and month are read once here, so later reloads through the command still target the
        // same period even after the month changes.
        _currentYear = DateTime.Now.Year;
        _currentMonth = DateTime.Now.Month;
        ChartCurrentYear = _currentYear;
        ChartPreviousYear = _currentYear - 1;
        // "MMMM" in Italian yields a lower-case month name. For example, "marzo" becomes "Marzo"
        // followed by a space and the year.
        var raw = new DateTime(_currentYear, _currentMonth, 1).ToString("MMMM", ItCulture);
        CurrentMonthLabel = char.ToUpper(raw[0]) + raw[1..] + " " + _currentYear;
        IsPassiveInvoiceCycleEnabled = _modules?.IsEnabled(LorrenixModule.PassiveInvoiceCycle) ?? false;

        // Started without awaiting; LoadAsync catches its own exceptions into ErrorMessage, so a
        // failure surfaces through binding instead of escaping the constructor.
        _ = LoadAsync(CancellationToken.None);
    }

    [RelayCommand]
    private async Task LoadAsync(CancellationToken ct)
    {
        // With no company id nothing is queried, and every KPI keeps its initial placeholder.
        if (string.IsNullOrEmpty(_companyId)) return;

        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var currResult = await _sender.Send(
                new GetInvoicesByYearQuery(_companyId, _currentYear), ct);
            // The queries run one after the other, and the same token can cancel either; a
            // cancellation is reported through ErrorMessage like any other exception.
            var prevResult = await _sender.Send(
                new GetInvoicesByYearQuery(_companyId, _currentYear - 1), ct);

            // A failed query counts as a year with no invoices, so the chart and KPIs show zeros
            // rather than an error.
            var current = currResult.IsError ? [] : currResult.Value;
            var previous = prevResult.IsError ? [] : prevResult.Value;

            ComputeChartData(current, previous);
            ComputeKpis(current);

            // Must follow ComputeKpis, because profit is computed from the gross totals that
            // method stores.
            if (IsPassiveInvoiceCycleEnabled)
                await LoadPurchaseCostKpiAsync(ct);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void ComputeChartData(
        IReadOnlyList<InvoiceDto> current,
        IReadOnlyList<InvoiceDto> previous)
    {
        // Index 0 holds January and index 11 holds December; each value is the gross total of
        // invoices issued in that month, converted to double for the chart.
        CurrentYearMonthly = Enumerable.Range(1, 12)
            .Select(m => (double)current.Where(i => i.IssueDate.Month == m).Sum(i => i.GrossTotal.Amount))
            .ToArray();

        PreviousYearMonthly = Enumerable.Range(1, 12)
            .Select(m => (double)previous.Where(i => i.IssueDate.Month == m).Sum(i => i.GrossTotal.Amount))
            .ToArray();
    }

    private void ComputeKpis(IReadOnlyList<InvoiceDto> invoices)
    {
        // Invoices are matched only by month number; the year comes from the list passed in.
        var monthInvoices = invoices.Where(i => i.IssueDate.Month == _currentMonth).ToList();

        // Fatturato mese
        FatturatoNettoMeseDisplay = Fmt(monthInvoices.Sum(i => i.TaxableAmount.Amount));
        _fatturatoLordoMese = monthInvoices.Sum(i => i.GrossTotal.Amount);
        FatturatoLordoMeseDisplay = Fmt(_fatturatoLordoMese);

        // Fatturato anno
        FatturatoNettoAnnoDisplay = Fmt(invoices.Sum(i => i.TaxableAmount.Amount));
        _fatturatoLordoAnno = invoices.Sum(i => i.GrossTotal.Amount);
        FatturatoLordoAnnoDisplay = Fmt(_fatturatoLordoAnno);

        // Imposte
        ImposteMeseDisplay = Fmt(monthInvoices.Sum(i => i.TotalVat.Amount));
        ImposteAnnoDisplay = Fmt(invoices.Sum(i => i.TotalVat.Amount));

        // Ritenute
        var withholdingMese = monthInvoices.Where(i => i.WithholdingTax is not null).Sum(i => i.WithholdingTax!.Amount.Amount);
        var withholdingAnno = invoices.Where(i => i.WithholdingTax is not null).Sum(i => i.WithholdingTax!.Amount.Amount);
        RitenuteMeseDisplay = Fmt(withholdingMese);
        RitenuteAnnoDisplay = Fmt(withholdingAnno);
        // The flag is set when either sum is positive. Negative or zero totals hide the
        // withholding section.
        HasRitenute = withholdingAnno > 0 || withholdingMese > 0;

        // Bolli
        var stampsMese = monthInvoices.Where(i => i.Stamp is not null).Sum(i => i.Stamp!.Amount);
        var stampsAnno = invoices.Where(i => i.Stamp is not null).Sum(i => i.Stamp!.Amount);
        BolliMeseDisplay = Fmt(stampsMese);
        BolliAnnoDisplay = Fmt(stampsAnno);
        // Same rule as the withholding flag: shown only when stamp totals are positive.
        HasBolli = stampsAnno > 0 || stampsMese > 0;
    }

    private async Task LoadPurchaseCostKpiAsync(CancellationToken ct)
    {
        var kpiResult = await _sender.Send(
            new GetPurchaseCostKpiQuery(_companyId, _currentYear), ct);

        // On error the cost and profit strings keep whatever they held before, and no message is
        // set.
        if (kpiResult.IsError)
            return;

        var kpi = kpiResult.Value;

        CostiMeseDisplay = Fmt(kpi.CurrentMonthCosts);
        CostiAnnoDisplay = Fmt(kpi.YearCosts);

        // Profit is gross revenue minus purchase costs and may be negative. For example, 5000
        // gross minus 1200 in costs gives 3800.
        var utileMese = _fatturatoLordoMese - kpi.CurrentMonthCosts;
        var utileAnno = _fatturatoLordoAnno - kpi.YearCosts;

        UtileLordoMeseDisplay = Fmt(utileMese);
        UtileLordoAnnoDisplay = Fmt(utileAnno);
    }

    /// <summary>
    /// Currency format for Italian culture: a dot groups thousands and a comma precedes two
    /// decimals, so 1234.5 shows its 50 after a comma.
    /// </summary>
    private static string Fmt(decimal value) => value.ToString("C", ItCulture);
}
