/*
 * Describes one customer's privacy signature request and signer URL; the completion time and
 * signed document path are nullable, so they may be unset.
 */
namespace Lorrenix.Application.Privacy.ESignature;

public sealed record PrivacySignatureRequestDto(
    Guid Id,
    string CustomerId,
    string CustomerName,
    string SignerUrl,
    string Status,
    DateTimeOffset RequestedAt,
    DateTimeOffset? CompletedAt,
    string? SignedDocumentPath);
