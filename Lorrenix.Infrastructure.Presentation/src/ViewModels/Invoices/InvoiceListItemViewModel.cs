/*
 * Wraps an InvoiceDto as one list row. Identity, date, customer and totals are fixed at
 * construction. Status and the last SDI state are observable, so they can change in place on an
 * existing row. Both the customer label and DisplayName fall back from the customer display name
 * to the customer id, then to a fixed text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Application.Invoices.DTOs;
using Lorrenix.Domain.Invoices;
using System;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceListItemViewModel : ViewModelBase {
    [ObservableProperty] private InvoiceStatus _status;
    /// <summary>
    /// HasSdiStato is true for any non-null value, including an empty string.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(HasSdiStato))] private string? _sdiLastStato;

    [ObservableProperty] private string _displayName;

    public string Id { get; }
    public string Number { get; }
    public InvoiceType Type { get; }
    public string CustomerName { get; }
    public bool HasSdiStato => SdiLastStato != null;
    public DateOnly IssueDate { get; }
    public string IssueDateDisplay => IssueDate.ToString("dd/MM/yyyy");
    public decimal GrossTotalAmount { get; }
    public string GrossTotal { get; }

    public InvoiceListItemViewModel(InvoiceDto dto) {
        Id = dto.Id;
        Number = dto.Number;
        Type = dto.Type;
        _status = dto.Status;
        _sdiLastStato = dto.SdiTracking?.LastStato;
        IssueDate = dto.IssueDate;
        CustomerName = dto.Customer?.DisplayName ?? dto.CustomerId ?? "Cliente occasionale";
        _displayName = BuildDisplayName(dto);

        // The raw amount is kept so month totals can be summed; GrossTotal is only for display.
        GrossTotalAmount = dto.GrossTotal.Amount;
        GrossTotal = $"{dto.GrossTotal.Amount:N2} {dto.GrossTotal.Currency}";
    }

    private static string BuildDisplayName(InvoiceDto dto) {
        var customer = dto.Customer?.DisplayName ?? dto.CustomerId ?? "Cliente occasionale";

        return $"{dto.Number} — {customer}";
    }
}
