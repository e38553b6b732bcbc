namespace Lorrenix.Application.PurchaseInvoices;

/// <summary>Riga di dettaglio di un documento di acquisto.</summary>
public sealed record PurchaseInvoiceLineDto(
    int LineNumber,
    string Description,
    decimal Quantity,
    string UnitOfMeasure,
    decimal UnitPrice,
    string Currency,
    decimal VatRate,
    string VatNature,
    decimal? DiscountPercent);
