/*
 * Holds one month's invoices for a tab. Populate replaces the list and recomputes the header and
 * total. Each change of the selected invoice is forwarded to the callback given at construction.
 * The month name comes from the Italian culture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceMonthViewModel : ViewModelBase
{
    private readonly Action<InvoiceListItemViewModel?> _onSelect;

    public int MonthNumber { get; }
    public string MonthName { get; }

    public ObservableCollection<InvoiceListItemViewModel> Invoices { get; } = [];

    [ObservableProperty][NotifyPropertyChangedFor(nameof(HasInvoices))] private InvoiceListItemViewModel? _selectedInvoice;
    [ObservableProperty] private string _tabHeader;
    [ObservableProperty] private string _totalDisplay = "€ 0,00";

    public bool HasInvoices => Invoices.Count > 0;

    public InvoiceMonthViewModel(int monthNumber, Action<InvoiceListItemViewModel?> onSelect)
    {
        MonthNumber = monthNumber;
        _onSelect = onSelect;

        var firstDay = new DateTime(2000, monthNumber, 1);
        // monthNumber must be 1 to 12; any other value makes construction throw.
        MonthName = CultureInfo.GetCultureInfo("it-IT").DateTimeFormat.GetMonthName(monthNumber);

        // Prima lettera maiuscola
        MonthName = char.ToUpper(MonthName[0]) + MonthName[1..];

        _tabHeader = MonthName;
    }

    /// <summary>
    /// Only Populate refreshes the summary, so adding items straight to Invoices leaves the header
    /// and total out of date.
    /// </summary>
    public void Populate(IEnumerable<InvoiceListItemViewModel> items)
    {
        Invoices.Clear();
        foreach (var item in items)
            Invoices.Add(item);

        RefreshSummary();
        // HasInvoices is computed from the collection, so its change must be raised by hand.
        OnPropertyChanged(nameof(HasInvoices));
    }

    private void RefreshSummary()
    {
        var count = Invoices.Count;
        if (count == 0)
        {
            TotalDisplay = "€ 0,00";
            TabHeader = MonthName;
            return;
        }

        // The sum uses raw amounts, not formatted strings. With rows of 100 and 50.5, the total
        // shows 150.50 in current-culture N2 format, and the header shows the month name followed
        // by (2).
        var totalAmount = Invoices.Sum(i => i.GrossTotalAmount);
        TotalDisplay = $"€ {totalAmount:N2}";
        TabHeader = $"{MonthName} ({count})";
    }

    partial void OnSelectedInvoiceChanged(InvoiceListItemViewModel? value)
    {
        // A change to null is forwarded too, so the callback must handle a cleared selection.
        _onSelect(value);
    }
}
