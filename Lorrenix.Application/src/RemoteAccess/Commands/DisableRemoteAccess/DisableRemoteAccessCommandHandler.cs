using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;

/// <summary>
/// Comando per disabilitare l'accesso remoto fermando il server e persistendo
/// <c>IsEnabled = false</c>.
/// Richiede che l'operatore corrente sia amministratore.
/// </summary>
public sealed record DisableRemoteAccessCommand : IRequest<ErrorOr<Success>>;

/// <summary>
/// Handler del <see cref="DisableRemoteAccessCommand"/>.
/// </summary>
/// <remarks>
/// 1. Precondizioni: modulo abilitato.
/// 2. Autorizzazione: solo l'amministratore può operare su questo modulo.
/// 3. Se l'accesso remoto è già disabilitato (<c>IsEnabled == false</c>) non fa nulla.
/// 4. Ferma il server e persiste le impostazioni.
/// </remarks>
internal sealed class DisableRemoteAccessCommandHandler(
    IModuleRegistry modules,
    ICurrentOperatorContext currentOperator,
    IRemoteAccessSettingsStore settings,
    IRemoteApiHost host) : IRequestHandler<DisableRemoteAccessCommand, ErrorOr<Success>>
{
    /// <inheritdoc />
    public async ValueTask<ErrorOr<Success>> Handle(
        DisableRemoteAccessCommand request,
        CancellationToken cancellationToken)
    {
        // The module check runs before the admin check, so a disabled module reports
        // ModuleDisabled even to a non-admin.
        if (!modules.IsEnabled(LorrenixModule.RemoteAccess))
        {
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");
        }

        // A missing current operator counts as not admin.
        if (currentOperator.Current?.IsAdmin != true)
        {
            return Error.Forbidden("RemoteAccess.AdminRequired", "Solo l'amministratore può disabilitare l'accesso remoto.");
        }

        var doc = await settings.GetOrCreateAsync(cancellationToken);

        // Già disabilitato.
        if (!doc.IsEnabled)
        {
            // Calling this again is a no-op: the host is not stopped again and nothing is saved.
            return Result.Success;
        }

        // The server stops before the flag is saved. If StopAsync throws, IsEnabled stays true in
        // the store.
        await host.StopAsync(cancellationToken);

        doc.IsEnabled = false;
        await settings.SaveAsync(doc, cancellationToken);

        return Result.Success;
    }
}
