namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// An invoice queued for submission to the Tessera Sanitaria system; Status is the enum name.
/// </summary>
public class StsSubmissionDocument
{
    public string Id { get; set; } = string.Empty;
    public string InvoiceId { get; set; } = string.Empty;
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateOnly IssueDate { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public string CustomerCf { get; set; } = string.Empty;
    public decimal TotalAmount { get; set; }
    public string Status { get; set; } = string.Empty;
    public string? ProtocolloSts { get; set; }
    public DateTime? SentAtUtc { get; set; }
    public string? FailureReason { get; set; }
    public DateTime EnqueuedAtUtc { get; set; }
}
