/*
 * Tracks a privacy signature request for a customer, identified by an external request id. Create
 * builds one with a signer URL, while CreateScanned builds one for an offline scanned consent with
 * an empty URL; both start Pending with RequestedAt set to the current UTC time. Complete, Cancel
 * and MarkExpired each work only from Pending, so the first of them to succeed makes the status
 * final. Rehydrate restores stored state as given.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Privacy.ESignature;

public sealed class PrivacySignatureRequest : Entity<PrivacySignatureRequestId>
{
    private PrivacySignatureRequest(PrivacySignatureRequestId id) : base(id) { }

    public CustomerId CustomerId { get; private set; }
    public string ExternalRequestId { get; private set; } = string.Empty;
    public string SignerUrl { get; private set; } = string.Empty;
    public PrivacySignatureStatus Status { get; private set; }
    public DateTimeOffset RequestedAt { get; private set; }
    public DateTimeOffset? CompletedAt { get; private set; }
    public string? SignedDocumentPath { get; private set; }
    public string? Notes { get; private set; }

    public static ErrorOr<PrivacySignatureRequest> Create(
        PrivacySignatureRequestId id,
        CustomerId customerId,
        string externalRequestId,
        string signerUrl,
        string? notes = null)
    {
        // The external id is required and stored trimmed, and so is the signer URL below; notes
        // that are only whitespace become an empty string.
        if (string.IsNullOrWhiteSpace(externalRequestId))
            return Error.Validation("PrivacySignatureRequest.ExternalRequestId",
                "L'ID richiesta esterno è obbligatorio.");

        if (string.IsNullOrWhiteSpace(signerUrl))
            return Error.Validation("PrivacySignatureRequest.SignerUrl", "L'URL firma è obbligatorio.");

        return new PrivacySignatureRequest(id)
        {
            CustomerId = customerId,
            ExternalRequestId = externalRequestId.Trim(),
            SignerUrl = signerUrl.Trim(),
            Status = PrivacySignatureStatus.Pending,
            RequestedAt = DateTimeOffset.UtcNow,
            Notes = notes?.Trim(),
        };
    }

    // Factory for scanned (offline) privacy consent — URL intenzionalmente vuota.
    public static ErrorOr<PrivacySignatureRequest> CreateScanned(
        PrivacySignatureRequestId id,
        CustomerId customerId,
        string externalRequestId,
        string? notes = null)
    {
        if (string.IsNullOrWhiteSpace(externalRequestId))
            return Error.Validation("PrivacySignatureRequest.ExternalRequestId",
                "L'ID richiesta esterno è obbligatorio.");

        // Only the external id is required here; the empty SignerUrl is what separates a scanned
        // request from one made by Create.
        return new PrivacySignatureRequest(id)
        {
            CustomerId = customerId,
            ExternalRequestId = externalRequestId.Trim(),
            SignerUrl = string.Empty,
            Status = PrivacySignatureStatus.Pending,
            RequestedAt = DateTimeOffset.UtcNow,
            Notes = notes?.Trim(),
        };
    }

    /// <summary>
    /// The document path is stored as given, with no trimming or validation, and CompletedAt is set
    /// only by this method.
    /// </summary>
    public ErrorOr<Success> Complete(string signedDocumentPath)
    {
        // This check makes a second Complete fail with a conflict instead of overwriting the path
        // and completion time.
        if (Status != PrivacySignatureStatus.Pending)
            return Error.Conflict("PrivacySignatureRequest.Status", "La richiesta non è in stato Pending.");

        Status = PrivacySignatureStatus.Completed;
        CompletedAt = DateTimeOffset.UtcNow;
        SignedDocumentPath = signedDocumentPath;
        return Result.Success;
    }

    /// <summary>
    /// Cancelling leaves CompletedAt and SignedDocumentPath null.
    /// </summary>
    public ErrorOr<Success> Cancel()
    {
        if (Status != PrivacySignatureStatus.Pending)
            return Error.Conflict("PrivacySignatureRequest.Status",
                "Solo le richieste in stato Pending possono essere annullate.");

        Status = PrivacySignatureStatus.Cancelled;
        return Result.Success;
    }

    /// <summary>
    /// No time is checked here; the caller decides when a request has expired, and the method only
    /// enforces that it is still Pending.
    /// </summary>
    public ErrorOr<Success> MarkExpired()
    {
        if (Status != PrivacySignatureStatus.Pending)
            return Error.Conflict("PrivacySignatureRequest.Status",
                "Solo le richieste in stato Pending possono scadere.");

        Status = PrivacySignatureStatus.Expired;
        return Result.Success;
    }

    /// <summary>
    /// Status and fields are accepted without checks or trimming, so a scanned request comes back
    /// with its stored empty SignerUrl.
    /// </summary>
    public static PrivacySignatureRequest Rehydrate(
        PrivacySignatureRequestId id,
        CustomerId customerId,
        string externalRequestId,
        string signerUrl,
        PrivacySignatureStatus status,
        DateTimeOffset requestedAt,
        DateTimeOffset? completedAt,
        string? signedDocumentPath,
        string? notes)
        => new(id)
        {
            CustomerId = customerId,
            ExternalRequestId = externalRequestId,
            SignerUrl = signerUrl,
            Status = status,
            RequestedAt = requestedAt,
            CompletedAt = completedAt,
            SignedDocumentPath = signedDocumentPath,
            Notes = notes,
        };
}
