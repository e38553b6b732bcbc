/*
 * Registers a new remote client device. The handler first checks that the remote access module is
 * enabled and that the current operator is an admin. It then has the RemoteClient domain type
 * build the client from a fresh id, the device name and the token hasher, stores the client, and
 * returns the plaintext token to the caller.
 */
using ErrorOr;
using Lorrenix.Application.RemoteAccess.DTOs;
using Lorrenix.Domain.RemoteAccess;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;

/// <summary>Registers a new remote client and returns its plaintext token.</summary>
public sealed record RegisterRemoteClientCommand(string DeviceName)
    : IRequest<ErrorOr<RemoteClientRegistrationResult>>;

internal sealed class RegisterRemoteClientCommandHandler
    (
        Modules.IModuleRegistry modules,
        Operators.ICurrentOperatorContext currentOperator,
        IRemoteClientRepository repository,
        ITokenHasher hasher
    )
    : IRequestHandler<RegisterRemoteClientCommand, ErrorOr<RemoteClientRegistrationResult>>
{
    public async ValueTask<ErrorOr<RemoteClientRegistrationResult>> Handle
        (RegisterRemoteClientCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.RemoteAccess))
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");

        // A missing current operator is rejected here too, because null compared with true is not
        // equal.
        if (currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("RemoteAccess.AdminRequired",
                "Solo l'amministratore può registrare nuovi client remoti.");

        // Register returns the client and the plaintext token as a pair; only the client goes to
        // the repository, and the token leaves only through the result.
        var (client, plainToken) = RemoteClient.Register(RemoteClientId.New(), request.DeviceName, hasher);

        await repository.AddAsync(client, cancellationToken);

        return new RemoteClientRegistrationResult(plainToken);
    }
}
