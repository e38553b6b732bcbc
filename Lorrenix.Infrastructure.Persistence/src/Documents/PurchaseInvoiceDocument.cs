/*
 * Stored shape of a received invoice: header fields, a supplier snapshot, the imported XML with
 * its import source, and lines that each carry their own currency. EntityTextBuilder builds the
 * text behind Embedding from SupplierDocumentNumber, Status, IssueDate, the supplier name and the
 * lines.
 */
using Lorrenix.Domain.PurchaseInvoices;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of a purchase (passive) invoice; the supplier is kept as a party snapshot.
/// </summary>
public class PurchaseInvoiceDocument
{
    public PurchaseInvoiceId Id { get; set; } = null!;
    public string? CompanyId { get; set; }
    public string? Status { get; set; }
    public string? SupplierId { get; set; }
    public string? SupplierDocumentNumber { get; set; }
    /// <summary>
    /// Non-nullable like the sales invoice's IssueDate, so EntityTextBuilder always writes a date
    /// line.
    /// </summary>
    public DateOnly IssueDate { get; set; }
    public DateOnly? ReceiptDate { get; set; }
    public string? Currency { get; set; }
    public DateTime CreatedAt { get; set; }
    public PartySnapshotDocument? Supplier { get; set; }
    /// <summary>
    /// Optional, so an invoice can be stored without its source XML.
    /// </summary>
    public string? OriginalXml { get; set; }
    public string? ImportSource { get; set; }
    public List<PurchaseInvoiceLineDocument> Lines { get; set; } = new();
    public float[]? Embedding { get; set; }
}

public class PurchaseInvoiceLineDocument
{
    public int LineNumber { get; set; }
    /// <summary>
    /// Description and Currency are non-null strings here, unlike the nullable Description on
    /// InvoiceLineDocument.
    /// </summary>
    public string Description { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public string? UnitOfMeasure { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// Each line has its own Currency, and EntityTextBuilder prints this line value rather than the
    /// header Currency.
    /// </summary>
    public string Currency { get; set; } = string.Empty;
    public decimal VatRate { get; set; }
    public string? VatNature { get; set; }
    public decimal? DiscountPercent { get; set; }
}
