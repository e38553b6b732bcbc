/*
 * Completes a local e-signature request by loading it by id, downloading the signed document from
 * the signature server, writing it to the given local path, then marking the domain entity
 * complete and saving it. The file is written before Complete is called, so the entity records a
 * path only once the bytes are on disk. A failure at any step returns an error at once and skips
 * all later steps.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Privacy.ESignature;
using Synaptrix;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lorrenix.Application.Privacy.Commands.CompletePrivacySignature;

/// <summary>
/// Comando: scarica il documento firmato dal server e aggiorna lo stato della richiesta locale.
/// </summary>
public sealed record CompletePrivacySignatureCommand(Guid RequestId, string LocalStoragePath)
    : IRequest<ErrorOr<Success>>;

internal sealed class CompletePrivacySignatureCommandHandler
    : IRequestHandler<CompletePrivacySignatureCommand, ErrorOr<Success>>
{
    private readonly IPrivacySignatureServerClient _serverClient;
    private readonly IPrivacySignatureRequestRepository _repository;

    public CompletePrivacySignatureCommandHandler(
        IPrivacySignatureServerClient serverClient,
        IPrivacySignatureRequestRepository repository)
    {
        _serverClient = serverClient;
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(
        CompletePrivacySignatureCommand request, CancellationToken cancellationToken)
    {
        // Recupera la richiesta locale
        var local = await _repository.GetByIdAsync(new PrivacySignatureRequestId(request.RequestId), cancellationToken);
        if (local is null)
            return Error.NotFound("ESign.NotFound", "Richiesta firma non trovata.");

        // Scarica il documento firmato dal server
        var (downloadOk, downloadError, documentStream) = await _serverClient.DownloadDocumentAsync(request.RequestId, cancellationToken);
        // A download reported as successful but with a null stream still counts as a failure. The
        // server's error text is used when present, otherwise a fixed message.
        if (!downloadOk || documentStream is null)
            return Error.Failure("ESign.DownloadFailed", downloadError ?? "Impossibile scaricare il documento firmato.");

        // Scrive il documento su disco
        var directory = Path.GetDirectoryName(request.LocalStoragePath);
        // GetDirectoryName gives null or empty for a bare file name, so no folder is created and
        // the path resolves against the current directory.
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        // Both streams are disposed when the copy ends or throws. File.Create overwrites any
        // existing file at that path.
        await using (documentStream)
        await using (var fs = File.Create(request.LocalStoragePath))
            await documentStream.CopyToAsync(fs, cancellationToken);

        // Marca il completamento nel dominio
        var completeResult = local.Complete(request.LocalStoragePath);
        // If the domain rejects completion, the file already written stays in place and the entity
        // is not saved.
        if (completeResult.IsError)
            return completeResult.Errors;

        return await _repository.UpdateAsync(local, cancellationToken);
    }
}
