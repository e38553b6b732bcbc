/*
 * Client for a remote e-signature server. InitiateAsync opens a signing request for a customer and
 * can attach PDF bytes. The RequestId it returns is what GetStatusAsync and DownloadDocumentAsync
 * take.
 */
namespace Lorrenix.Application.Privacy.ESignature;

public interface IPrivacySignatureServerClient
{
    Task<(bool Success, string? Message, string? RequestUrl, Guid? RequestId)> InitiateAsync(
        Guid companyId, string customerId, string customerName, string customerEmail,
        string? customerPhone, byte[]? pdfBytes = null, CancellationToken ct = default);

    Task<(bool Success, string? Message, PrivacySignatureStatusDto? Dto)> GetStatusAsync(Guid requestId, CancellationToken ct = default);

    Task<(bool Success, string? Message, Stream? Stream)> DownloadDocumentAsync(
        Guid requestId, CancellationToken ct = default);
}
