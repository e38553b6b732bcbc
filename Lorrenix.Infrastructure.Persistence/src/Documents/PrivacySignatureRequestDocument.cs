namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored e-signature request for the privacy notice. Ids and status are strings, times UTC.
/// </summary>
public class PrivacySignatureRequestDocument
{
    public string Id { get; set; } = string.Empty;
    public string CustomerId { get; set; } = string.Empty;
    public string ExternalRequestId { get; set; } = string.Empty;
    public string SignerUrl { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime RequestedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public string? SignedDocumentPath { get; set; }
    public string? Notes { get; set; }
}
