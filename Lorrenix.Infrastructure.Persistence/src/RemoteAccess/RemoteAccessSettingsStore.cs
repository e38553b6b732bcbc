/*
 * Stores the remote access settings of the current company database in one document with a fixed
 * id, mapping it to and from RemoteAccessSettingsDto field by field. GetOrCreateAsync creates and
 * inserts the document the first time it is read, giving it a fresh random AppKey. SaveAsync then
 * replaces all stored fields with the DTO's values, inserting if the document is still absent.
 */
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Application.RemoteAccess.DTOs;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.RemoteAccess;

/// <summary>
/// Legge/scrive la singola riga di <see cref="RemoteAccessSettingsDocument"/> del DB
/// corrente. Il context viene risolto ad ogni chiamata da
/// <see cref="ICompanyContextManager.Current"/>: se l'utente cambia azienda tra
/// due invocazioni, la seconda vede il nuovo DB senza bisogno di rebuild singleton.
/// </summary>
internal sealed class RemoteAccessSettingsStore : IRemoteAccessSettingsStore
{
    /// <summary>
    /// Fixed id that makes the settings document unique in each database.
    /// </summary>
    private const string SingletonId = "remote-access-settings";
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// Throws InvalidOperationException when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public RemoteAccessSettingsStore(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<RemoteAccessSettingsDto> GetOrCreateAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.RemoteAccessSettings.FindByIdAsync(SingletonId, cancellationToken);
        if (doc is null)
        {
            // Apart from Id and AppKey, the new document keeps the default values of
            // RemoteAccessSettingsDocument, and those are what the caller receives.
            doc = new RemoteAccessSettingsDocument
            {
                Id = SingletonId,
                AppKey = Guid.NewGuid(),  // generata alla prima inizializzazione DB
            };
            // Inserting on read means the generated AppKey is persisted at once, so later reads
            // return the same key.
            await Ctx.RemoteAccessSettings.InsertAsync(doc, cancellationToken);
        }

        return new RemoteAccessSettingsDto
        {
            AppKey = doc.AppKey,
            IsEnabled = doc.IsEnabled,
            LocalPort = doc.LocalPort,
            LastKnownPublicIp = doc.LastKnownPublicIp,
            LastKnownExternalPort = doc.LastKnownExternalPort,
            LastNatProtocol = doc.LastNatProtocol,
            LastNatMappingSucceeded = doc.LastNatMappingSucceeded,
            HeartbeatIntervalMinutes = doc.HeartbeatIntervalMinutes,
        };
    }

    public async Task SaveAsync(RemoteAccessSettingsDto settings, CancellationToken cancellationToken = default)
    {
        // Every field, AppKey included, comes from the DTO, so passing a DTO obtained from
        // GetOrCreateAsync is what keeps the stored key unchanged.
        var doc = new RemoteAccessSettingsDocument
        {
            Id = SingletonId,
            AppKey = settings.AppKey,
            IsEnabled = settings.IsEnabled,
            LocalPort = settings.LocalPort,
            LastKnownPublicIp = settings.LastKnownPublicIp,
            LastKnownExternalPort = settings.LastKnownExternalPort,
            LastNatProtocol = settings.LastNatProtocol,
            LastNatMappingSucceeded = settings.LastNatMappingSucceeded,
            HeartbeatIntervalMinutes = settings.HeartbeatIntervalMinutes,
        };

        // Lets a save that happens before any read insert the document rather than update a
        // missing one.
        var existing = await Ctx.RemoteAccessSettings.FindByIdAsync(SingletonId, cancellationToken);
        if (existing is null)
        {
            await Ctx.RemoteAccessSettings.InsertAsync(doc, cancellationToken);
        }
        else
        {
            await Ctx.RemoteAccessSettings.UpdateAsync(doc, cancellationToken);
        }
    }
}
