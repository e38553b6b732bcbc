using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.RemoteAccess;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.DeleteRemoteClient;

/// <summary>
/// Comando per eliminare definitivamente un client remoto dal sistema.
/// Il client deve essere stato precedentemente revocato.
/// </summary>
/// <remarks>Solo un operatore amministratore può invocare questo comando.</remarks>
public sealed record DeleteRemoteClientCommand(Guid ClientId) : IRequest<ErrorOr<Deleted>>;

/// <summary>
/// Handler del <see cref="DeleteRemoteClientCommand"/>.
/// </summary>
/// <remarks>
/// Verifica che il client non sia nullo e che sia stato revocato prima di eliminarlo.
/// Restituisce <see cref="ErrorOr.Error.NotFound"/> se il client non esiste e
/// <see cref="ErrorOr.Error.Conflict"/> se viene tentata l'eliminazione di un client non revocato.
/// </remarks>
internal sealed class DeleteRemoteClientCommandHandler(
    IModuleRegistry modules,
    ICurrentOperatorContext currentOperator,
    IRemoteClientRepository repository) : IRequestHandler<DeleteRemoteClientCommand, ErrorOr<Deleted>>
{
    /// <inheritdoc />
    public async ValueTask<ErrorOr<Deleted>> Handle(
        DeleteRemoteClientCommand request,
        CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(LorrenixModule.RemoteAccess))
        {
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");
        }

        // A missing current operator counts as not admin. The module check still takes precedence.
        if (currentOperator.Current?.IsAdmin != true)
        {
            return Error.Forbidden("RemoteAccess.AdminRequired", "Solo l'amministratore può eliminare client remoti.");
        }

        var id = new RemoteClientId(request.ClientId);
        var client = await repository.FindByIdAsync(id, cancellationToken);

        if (client is null)
        {
            // The message echoes the raw Guid that was requested, not the wrapped RemoteClientId.
            return Error.NotFound(
                "RemoteClient.NotFound",
                $"Client remoto '{request.ClientId}' non trovato.");
        }

        // Only revoked clients can be deleted. An active client gets a Conflict and remains
        // stored.
        if (!client.IsRevoked)
        {
            return Error.Conflict(
                "RemoteClient.NotRevoked",
                "Il client deve essere revocato prima di poter essere eliminato.");
        }

        // The delete uses the same id as the lookup. The loaded entity is used only for the
        // revocation check.
        await repository.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }
}
