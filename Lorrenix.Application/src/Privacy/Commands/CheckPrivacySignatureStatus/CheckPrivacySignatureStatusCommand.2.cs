/*
 * Asks for the current e-signature status of the request with the given Guid.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;

namespace Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;

public sealed record CheckPrivacySignatureStatusCommand(Guid RequestId)
    : IRequest<ErrorOr<PrivacySignatureStatusDto>>;
