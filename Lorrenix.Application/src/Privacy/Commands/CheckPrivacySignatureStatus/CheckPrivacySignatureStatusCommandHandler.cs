/*
 * Fetches a signature request's status from the signature server and returns it. If the server
 * reports Expired while the stored request is still Pending, the stored request is marked expired
 * and saved.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Privacy.ESignature;
using Lorrenix.Domain.Repositories;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;

/// <summary>
/// Chiede al server H2E lo stato corrente del flusso di firma.
/// </summary>
internal sealed class CheckPrivacySignatureStatusCommandHandler
    : IRequestHandler<CheckPrivacySignatureStatusCommand, ErrorOr<PrivacySignatureStatusDto>>
{
    private readonly IPrivacySignatureServerClient _serverClient;
    private readonly IPrivacySignatureRequestRepository _repository;

    public CheckPrivacySignatureStatusCommandHandler(
        IPrivacySignatureServerClient serverClient,
        IPrivacySignatureRequestRepository repository)
    {
        _serverClient = serverClient;
        _repository = repository;
    }

    public async ValueTask<ErrorOr<PrivacySignatureStatusDto>> Handle(
        CheckPrivacySignatureStatusCommand request,
        CancellationToken cancellationToken)
    {
        var (ok, error, status) = await _serverClient.GetStatusAsync(
            request.RequestId, cancellationToken);

        // A reported failure and a missing status both become a Failure error, using the server's
        // message when it gave one.
        if (!ok || status is null)
            return Error.Failure("ESign.StatusError", error ?? "Impossibile recuperare lo stato.");

        // Se il server dice Expired, riconcilia anche lato BE
        var signatureRequest = await _repository.GetByIdAsync(
            new PrivacySignatureRequestId(request.RequestId), cancellationToken);
        // Only the Pending-to-Expired transition is reconciled, matching the exact string Expired.
        // An unknown local request or any other status leaves storage untouched.
        if (signatureRequest is not null
            && signatureRequest.Status == PrivacySignatureStatus.Pending
            && status.Status == "Expired")
        {
            signatureRequest.MarkExpired();
            await _repository.UpdateAsync(signatureRequest, cancellationToken);
        }

        // The server's status is returned whether or not a local update happened.
        return status;
    }
}
