using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.DTOs;

/// <summary>A single FatturaElettronica line.</summary>
public sealed record InvoiceLineDto(
    int LineNumber,
    string Description,
    decimal Quantity,
    string UnitOfMeasure,
    MoneyDto UnitPrice,
    decimal VatRate,
    string VatNature,
    decimal? DiscountPercent,
    MoneyDto LineTotal,
    MoneyDto VatAmount);

/// <summary>VAT aggregation entry.</summary>
public sealed record VatSummaryDto(
    decimal VatRate,
    string VatNature,
    MoneyDto TaxableAmount,
    MoneyDto VatAmount);

/// <summary>Payment terms for the invoice.</summary>
public sealed record PaymentInfoDto(
    PaymentMethod Method,
    DateOnly? DueDate,
    MoneyDto Amount,
    string? Iban,
    string? BankName,
    DateOnly? PaidDate,
    string? PaymentDetails,
    string? CashRegister);
