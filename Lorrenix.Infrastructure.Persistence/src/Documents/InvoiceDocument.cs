/*
 * Stored shape of a sales invoice: header fields, supplier and customer snapshots, lines,
 * payments, optional withholding, stamp and rivalsa parts, transmission and SDI tracking data, and
 * the XML text. PartySnapshotDocument is shared with PurchaseInvoiceDocument. EntityTextBuilder
 * reads Number, Type, Status, IssueDate, the customer name, Description, Lines and Currency to
 * build the text behind Embedding.
 */
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of an invoice. Type, status and the nested enums are kept as names; amounts are in
/// the invoice currency.
/// </summary>
public class InvoiceDocument
{
    public InvoiceId Id { get; set; } = null!;
    public string? Type { get; set; }
    public string? Status { get; set; }
    /// <summary>
    /// CustomerId and CompanyId are plain strings here, not the typed ids used for the document's
    /// own Id.
    /// </summary>
    public string? CustomerId { get; set; }
    public string? CompanyId { get; set; }
    public string? Number { get; set; }
    /// <summary>
    /// IssueDate is a non-nullable DateOnly, so it always has a value and defaults to 0001-01-01;
    /// ReceiptDate may be absent.
    /// </summary>
    public DateOnly IssueDate { get; set; }
    public DateOnly? ReceiptDate { get; set; }
    public string? Currency { get; set; }
    public string? Description { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// The parties as they were on the document, kept apart from the customer and company records
    /// referenced by id.
    /// </summary>
    public PartySnapshotDocument? Supplier { get; set; }
    public PartySnapshotDocument? Customer { get; set; }
    public List<InvoiceLineDocument> Lines { get; set; } = new();
    public List<PaymentInfoDocument> Payments { get; set; } = new();
    /// <summary>
    /// WithholdingTax, StampAmount and Rivalsa are nullable, so an invoice can be stored without
    /// any of these parts.
    /// </summary>
    public WithholdingTaxDocument? WithholdingTax { get; set; }
    public decimal? StampAmount { get; set; }
    public RivalsaDocument? Rivalsa { get; set; }
    public TransmissionDataDocument? TransmissionData { get; set; }
    public SdiTrackingDocument? SdiTracking { get; set; }
    public string? XmlContent { get; set; }
    /// <summary>
    /// This is only a flag on the invoice; the queued submission itself is a separate
    /// StsSubmissionDocument that points back through its InvoiceId string.
    /// </summary>
    public bool EnqueuedSts { get; set; }
    public float[]? Embedding { get; set; }
}

public class InvoiceLineDocument
{
    /// <summary>
    /// EntityTextBuilder values a line as Quantity times UnitPrice with neither DiscountPercent nor
    /// VatRate applied, so 2 × 35.50 is shown as 71.00.
    /// </summary>
    public int LineNumber { get; set; }
    public string? Description { get; set; }
    public decimal Quantity { get; set; }
    public string? UnitOfMeasure { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal VatRate { get; set; }
    public string? VatNature { get; set; }
    public decimal? DiscountPercent { get; set; }
}

public class PaymentInfoDocument
{
    public string? Method { get; set; }
    /// <summary>
    /// DueDate and PaidDate are nullable, while Amount is always set and defaults to 0.
    /// </summary>
    public DateOnly? DueDate { get; set; }
    public decimal Amount { get; set; }
    public string? Iban { get; set; }
    public string? BankName { get; set; }
    public DateOnly? PaidDate { get; set; }
    public string? PaymentDetails { get; set; }
    public string? CashRegister { get; set; }
}

/// <summary>
/// Snapshot of a party (supplier or customer) as it was on the document; shared by sales and
/// purchase invoices.
/// </summary>
public class PartySnapshotDocument
{
    public string? CountryCode { get; set; }
    public string? VatId { get; set; }
    public string? FiscalCode { get; set; }
    /// <summary>
    /// EntityTextBuilder shows CompanyName when it is not null; otherwise it shows FirstName and
    /// LastName joined and trimmed.
    /// </summary>
    public string? CompanyName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? TaxRegime { get; set; }
    public string? Street { get; set; }
    public string? StreetNumber { get; set; }
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Province { get; set; }
    /// <summary>
    /// CountryCode goes with the tax identifiers and AddressCountry with the postal address; the
    /// two are separate fields.
    /// </summary>
    public string? AddressCountry { get; set; }
    public string? Email { get; set; }
    public string? SdiCode { get; set; }
    public string? PecAddress { get; set; }
}

public class WithholdingTaxDocument
{
    public string? Type { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal Rate { get; set; }
    public string? PaymentReason { get; set; }
}

public class RivalsaDocument
{
    /// <summary>
    /// TipoCassa defaults to an empty string, never null on a new instance.
    /// </summary>
    public string TipoCassa { get; set; } = string.Empty;
    public decimal Rate { get; set; }
    public decimal TaxableBase { get; set; }
    public decimal VatRate { get; set; }
    public bool SubjectToWithholding { get; set; }
}

public class TransmissionDataDocument
{
    /// <summary>
    /// ProgressiveId, Format and DestinationCode default to empty strings, while PecDestination and
    /// SenderKey are optional.
    /// </summary>
    public string ProgressiveId { get; set; } = string.Empty;
    public string Format { get; set; } = string.Empty;
    public string DestinationCode { get; set; } = string.Empty;
    public string? PecDestination { get; set; }
    public string? SenderKey { get; set; }
}

public class SdiTrackingDocument
{
    public string? LastStato { get; set; }
    public string? LastMessage { get; set; }
    public string? SdiFileName { get; set; }
    /// <summary>
    /// LastUpdatedAt is kept as raw text, while LastSyncedAtUtc is a non-nullable DateTime meant to
    /// hold UTC.
    /// </summary>
    public string? LastUpdatedAt { get; set; }
    public DateTime LastSyncedAtUtc { get; set; }
}
