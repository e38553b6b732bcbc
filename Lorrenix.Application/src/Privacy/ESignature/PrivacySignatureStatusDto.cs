/*
 * Reports a signature request's status, whether its document is available, when it was requested
 * and an optional completion time.
 */
namespace Lorrenix.Application.Privacy.ESignature;

public sealed record PrivacySignatureStatusDto(
    Guid RequestId,
    string Status,
    bool DocumentAvailable,
    DateTimeOffset RequestedAt,
    DateTimeOffset? CompletedAt);
