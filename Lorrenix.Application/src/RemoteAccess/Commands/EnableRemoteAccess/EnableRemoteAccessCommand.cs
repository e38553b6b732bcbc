using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess;

/// <summary>Enables remote access: persists the flag, starts the local listener and asks
/// the gateway to open an external port.</summary>
public sealed record EnableRemoteAccessCommand : IRequest<ErrorOr<Success>>;

internal sealed class EnableRemoteAccessCommandHandler
    (
        Modules.IModuleRegistry modules,
        Operators.ICurrentOperatorContext currentOperator,
        IRemoteAccessSettingsStore settings,
        IRemoteApiHost host,
        INatPortManager natPortManager
    )
    : IRequestHandler<EnableRemoteAccessCommand, ErrorOr<Success>>
{
    /// <summary>
    /// Lease length requested from the gateway for the port mapping: 60 minutes.
    /// </summary>
    private static readonly TimeSpan NatLeaseDuration = TimeSpan.FromMinutes(60);

    public async ValueTask<ErrorOr<Success>> Handle
        (EnableRemoteAccessCommand request, CancellationToken cancellationToken)
    {
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.RemoteAccess))
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");

        if (currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("RemoteAccess.AdminRequired",
                "Solo l'amministratore può abilitare l'accesso remoto.");

        var doc = await settings.GetOrCreateAsync(cancellationToken);
        // When already enabled, this returns success without starting the host or requesting a
        // mapping again.
        if (doc.IsEnabled)
            return Result.Success;

        // The flag is saved once the listener has started, so a failed start leaves it off; it is
        // saved again after the mapping attempt to record its outcome.
        await host.StartAsync(doc.LocalPort, cancellationToken);
        doc.IsEnabled = true;
        await settings.SaveAsync(doc, cancellationToken);

        var mapping = await natPortManager.RequestMappingAsync(doc.LocalPort, NatLeaseDuration,
            cancellationToken);

        // A null mapping means failure. Then only the flag changes, and the earlier protocol and
        // external port stay in the document.
        if (mapping is not null)
        {
            doc.LastNatMappingSucceeded = true;
            doc.LastNatProtocol = mapping.Protocol;
            doc.LastKnownExternalPort = mapping.ExternalPort;
        }
        else
        {
            doc.LastNatMappingSucceeded = false;
        }

        await settings.SaveAsync(doc, cancellationToken);

        return Result.Success;
    }
}
