/*
 * Stores and reads appointment resources for the currently selected company through
 * AppointmentResourceDocumentMapper. The active and by-type queries leave out archived resources,
 * while GetAllAsync returns them too. Every insert and update queues an embedding job for the
 * current company, with no condition on the resource's state or dates.
 */
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using static BLite.Core.Query.BLiteQueryableExtensions;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class AppointmentResourceRepository : IAppointmentResourceRepository
{
    private readonly ICompanyContextManager _manager;
    private readonly IEmbeddingQueue        _queue;

    /// <summary>
    /// Resolved on each access; throws InvalidOperationException when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public AppointmentResourceRepository(ICompanyContextManager manager, IEmbeddingQueue queue)
    {
        _manager = manager;
        _queue   = queue;
    }

    public async Task<AppointmentResource?> FindByIdAsync(AppointmentResourceId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.AppointmentResources.FindByIdAsync(id.Value, cancellationToken);
        return doc is null ? null : AppointmentResourceDocumentMapper.ToDomain(doc);
    }

    public async Task<List<AppointmentResource>> GetAllActiveAsync(CancellationToken cancellationToken = default)
    {
        var complete = await Ctx.AppointmentResources.AsQueryable().Where(x => !x.IsArchived).ToListAsync(cancellationToken);
        return complete.Select(AppointmentResourceDocumentMapper.ToDomain).ToList();
    }

    public async Task<List<AppointmentResource>> GetByTypeAsync(ResourceType type, CancellationToken cancellationToken = default)
    {
        // The type is stored as the enum member's name, so the query compares against ToString().
        // Renaming an enum member would stop it matching documents already stored.
        var typeStr = type.ToString();
        var complete = await Ctx.AppointmentResources.AsQueryable().Where(x => x.Type == typeStr && !x.IsArchived).ToListAsync(cancellationToken);
        return complete.Select(AppointmentResourceDocumentMapper.ToDomain).ToList();
    }

    public async Task<List<AppointmentResource>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        // Archived resources are included here, unlike the two queries above.
        var complete = await Ctx.AppointmentResources.AsQueryable().ToListAsync(cancellationToken);
        return complete.Select(AppointmentResourceDocumentMapper.ToDomain).ToList();
    }

    public async Task AddAsync(AppointmentResource resource, CancellationToken cancellationToken = default)
    {
        var doc = AppointmentResourceDocumentMapper.ToDocument(resource);
        await Ctx.AppointmentResources.InsertAsync(doc, cancellationToken);
        EnqueueEmbedding(resource.Id.Value.ToString());
    }

    public async Task UpdateAsync(AppointmentResource resource, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.AppointmentResources.FindByIdAsync(resource.Id.Value, cancellationToken);

        var doc = AppointmentResourceDocumentMapper.ToDocument(resource);
        if (existing is not null)
            doc.Embedding = existing.Embedding is { Length: 384 } ? existing.Embedding : new float[384];

        await Ctx.AppointmentResources.UpdateAsync(doc, cancellationToken);
        // Unlike appointments, resources are re-queued on every update with no time condition.
        EnqueueEmbedding(resource.Id.Value.ToString());
    }

    private void EnqueueEmbedding(string entityId)
    {
        // No job is queued if no company id is current.
        if (_manager.CurrentCompanyId?.Value.ToString() is string companyGuid)
            _queue.Enqueue(new EmbeddingQueueItem(companyGuid, EmbeddableEntityType.AppointmentResource, entityId));
    }
}
