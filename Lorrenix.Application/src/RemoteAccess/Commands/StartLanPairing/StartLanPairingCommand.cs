/*
 * Opens a LAN pairing window after module and admin checks. It loads or creates the remote access
 * settings, starts the pairing server with the machine name, the AppKey as a string and the
 * LocalPort, and returns that key and port.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.StartLanPairing;

/// <summary>Opens a LAN pairing window: the LAN pairing server is started with the machine name,
/// the application key and the local port.</summary>
public sealed record StartLanPairingCommand : IRequest<ErrorOr<StartLanPairingResult>>;

public sealed record StartLanPairingResult(string AppKey, int TcpPort);

internal sealed class StartLanPairingCommandHandler
    (
        Modules.IModuleRegistry modules,
        Operators.ICurrentOperatorContext currentOperator,
        IRemoteAccessSettingsStore settings,
        ILanPairingServer lanPairingServer
    )
    : IRequestHandler<StartLanPairingCommand, ErrorOr<StartLanPairingResult>>
{
    public async ValueTask<ErrorOr<StartLanPairingResult>> Handle(
        StartLanPairingCommand command, CancellationToken cancellationToken)
    {
        // Unlike enabling, pairing does not look at doc.IsEnabled, so it can start while remote
        // access is off.
        if (!modules.IsEnabled(Domain.Modules.LorrenixModule.RemoteAccess))
            return Error.Forbidden("RemoteAccess.ModuleDisabled", "Il modulo Accesso Remoto non è attivo.");

        if (currentOperator.Current?.IsAdmin != true)
            return Error.Forbidden("RemoteAccess.AdminRequired",
                "Solo l'amministratore può aggiungere client remoti.");

        // This is the same settings document EnableRemoteAccess reads, so pairing advertises the
        // port that the remote listener uses.
        var doc = await settings.GetOrCreateAsync(cancellationToken);

        await lanPairingServer.StartAsync(Environment.MachineName, doc.AppKey.ToString(), doc.LocalPort,
            cancellationToken);

        // The result repeats the values given to the server. It is built only after StartAsync
        // completes; an exception from StartAsync is not caught here.
        return new StartLanPairingResult(doc.AppKey.ToString(), doc.LocalPort);
    }
}
