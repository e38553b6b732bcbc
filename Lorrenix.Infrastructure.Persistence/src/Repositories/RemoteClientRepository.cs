/*
 * Gives plain create, read, update and delete access to remote client documents in the currently
 * selected company's database, mapping them through RemoteClientDocumentMapper. Ids reach the
 * store by their Value. Nothing here queues embeddings or checks existence before an update or
 * delete.
 */
using Lorrenix.Domain.RemoteAccess;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Repository per i client remoti.
/// </summary>
internal sealed class RemoteClientRepository : IRemoteClientRepository
{
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// This is evaluated per call and throws InvalidOperationException while no company is
    /// selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public RemoteClientRepository(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<RemoteClient?> FindByIdAsync(RemoteClientId id, CancellationToken cancellationToken = default)
    {
        // A missing document yields null rather than an error result.
        var doc = await Ctx.RemoteClients.FindByIdAsync(id.Value, cancellationToken);
        return doc is null ? null : RemoteClientDocumentMapper.ToDomain(doc);
    }

    public async Task<List<RemoteClient>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        // Returns every stored client in the order the store yields them, with no filtering.
        var docs = await Ctx.RemoteClients.AsQueryable().ToListAsync(cancellationToken);
        return docs.Select(RemoteClientDocumentMapper.ToDomain).ToList();
    }

    public async Task AddAsync(RemoteClient client, CancellationToken cancellationToken = default)
    {
        var doc = RemoteClientDocumentMapper.ToDocument(client);
        await Ctx.RemoteClients.InsertAsync(doc, cancellationToken);
    }

    public async Task UpdateAsync(RemoteClient client, CancellationToken cancellationToken = default)
    {
        // The whole document is rebuilt from the domain object and handed to the store's update.
        var doc = RemoteClientDocumentMapper.ToDocument(client);
        await Ctx.RemoteClients.UpdateAsync(doc, cancellationToken);
    }

    public async Task DeleteAsync(RemoteClientId id, CancellationToken cancellationToken = default)
    {
        await Ctx.RemoteClients.DeleteAsync(id.Value, cancellationToken);
    }
}
