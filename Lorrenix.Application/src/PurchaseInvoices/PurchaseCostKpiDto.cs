/*
 * Immutable records for purchase invoice line details, aggregate cost and per-status invoice
 * counts, and the month and year cost totals with one currency.
 */
namespace Lorrenix.Application.PurchaseInvoices;

public sealed record PurchaseInvoiceLineDetailDto(
    int LineNumber,
    string Description,
    decimal Quantity,
    string UnitOfMeasure,
    decimal UnitPrice,
    decimal VatRate,
    string VatNature,
    decimal DiscountPercent,
    decimal LineTotal,
    string Currency);

public sealed record PurchaseCostKpiDto(
    decimal TotalTaxableAmount,
    decimal TotalVatAmount,
    decimal TotalAmount,
    string Currency,
    int TotalInvoices,
    int DraftCount,
    int RegisteredCount,
    int PaidCount,
    int DiscardedCount);

/// <summary>
/// The query handler fills this with sums over Registered and Paid invoices only.
/// </summary>
public sealed record PurchaseCostKpiDashboardDto(
    decimal CurrentMonthCosts,
    decimal YearCosts,
    string Currency);
