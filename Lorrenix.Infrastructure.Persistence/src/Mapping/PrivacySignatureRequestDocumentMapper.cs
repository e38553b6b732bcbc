/*
 * Converts e-signature privacy requests between the domain object and the stored document, writing
 * ids and status as strings and timestamps as UTC DateTime values; on read, an unknown status
 * becomes a validation error instead of an exception.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.ESignature;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class PrivacySignatureRequestDocumentMapper
{
    internal static PrivacySignatureRequestDocument ToDocument(PrivacySignatureRequest r)
    {
        // UtcDateTime drops the offset, so a request made at 15:00+01:00 is stored as 14:00 with
        // Utc kind.
        return new PrivacySignatureRequestDocument
        {
            Id                 = r.Id.Value.ToString(),
            CustomerId         = r.CustomerId.Value.ToString(),
            ExternalRequestId  = r.ExternalRequestId,
            SignerUrl          = r.SignerUrl,
            Status             = r.Status.ToString(),
            RequestedAt        = r.RequestedAt.UtcDateTime,
            CompletedAt        = r.CompletedAt?.UtcDateTime,
            SignedDocumentPath = r.SignedDocumentPath,
            Notes              = r.Notes,
        };
    }

    internal static ErrorOr<PrivacySignatureRequest> ToDomain(PrivacySignatureRequestDocument doc)
    {
        // This TryParse overload matches member names case-sensitively and also accepts numeric
        // text, so a value like "7" parses even without a matching member.
        if (!Enum.TryParse<PrivacySignatureStatus>(doc.Status, out var status))
            return Error.Validation("PrivacySignatureRequest.Status", "Stato sconosciuto: " + doc.Status);

        // SpecifyKind marks the stored values as UTC so DateTimeOffset gets a zero offset; a Local
        // or Unspecified DateTime would take the machine's local offset instead.
        return PrivacySignatureRequest.Rehydrate(
            PrivacySignatureRequestId.Parse(doc.Id),
            CustomerId.Parse(doc.CustomerId),
            doc.ExternalRequestId,
            doc.SignerUrl,
            status,
            new DateTimeOffset(DateTime.SpecifyKind(doc.RequestedAt, DateTimeKind.Utc)),
            doc.CompletedAt.HasValue
                ? new DateTimeOffset(DateTime.SpecifyKind(doc.CompletedAt.Value, DateTimeKind.Utc))
                : null,
            doc.SignedDocumentPath,
            doc.Notes);
    }
}
