/*
 * Carries a customer id, a scanned file path and optional notes; handling it yields either errors
 * or a privacy signature request DTO.
 */
namespace Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument;

using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Privacy.ESignature;

public sealed record UploadScannedPrivacyDocumentCommand(
    string CustomerId,
    string ScannedFilePath,
    string? Notes = null)
    : IRequest<ErrorOr<PrivacySignatureRequestDto>>;
