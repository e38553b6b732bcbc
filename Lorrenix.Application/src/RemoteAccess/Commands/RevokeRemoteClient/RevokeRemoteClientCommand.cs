/*
 * Revokes a remote client by id after the same module and admin checks. It loads the client, calls
 * Revoke on it and writes it back through UpdateAsync.
 */
using ErrorOr;
using Lorrenix.Domain.RemoteAccess;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient;

/// <summary>Revokes a registered remote client.</summary>
public sealed record RevokeRemoteClientCommand(Guid ClientId) : IRequest<ErrorOr<Success>>;

internal sealed class RevokeRemoteClientCommandHandler
    (
        Modules.IModuleRegistry modules,
        Operators.ICurrentOperatorContext currentOperator,
        IRemoteClientRepository repository
    )
    : IRequestHandler<RevokeRemoteClientCommand, ErrorOr<Success>>
{
    public async ValueTask<ErrorOr<Success>> Handle
        (RevokeRemoteClientCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.RemoteAccess))
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");

        if (currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("RemoteAccess.AdminRequired",
                "Solo l'amministratore può revocare client remoti.");

        var client = await repository.FindByIdAsync(new RemoteClientId(request.ClientId), cancellationToken);
        // An unknown id yields a NotFound error that echoes the requested Guid, and no update is
        // attempted.
        if (client is null)
            return Error.NotFound("RemoteClient.NotFound", $"Client remoto '{request.ClientId}' non trovato.");

        // Revoke is applied to the loaded instance, and UpdateAsync receives that same instance
        // afterwards.
        client.Revoke();
        await repository.UpdateAsync(client, cancellationToken);

        return Result.Success;
    }
}
