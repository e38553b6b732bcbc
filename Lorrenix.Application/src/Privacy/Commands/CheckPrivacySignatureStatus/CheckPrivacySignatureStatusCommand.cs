using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;
using Synaptrix;
using System;

namespace Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;

/// <summary>
/// Comando: interroga il server esterno per lo stato di firma di una richiesta.
/// </summary>
public sealed record CheckPrivacySignatureStatusCommand(Guid RequestId)
    : IRequest<ErrorOr<PrivacySignatureStatusDto>>;
