/*
 * Stores purchase invoices for the currently selected company and reports lookups through ErrorOr,
 * returning NotFound when an id has no document. Documents are converted by
 * PurchaseInvoiceDocumentMapper, and MapMany turns a batch into a read-only list, stopping at the
 * first failed conversion. Inserts and updates queue the invoice for embedding, and updates also
 * keep the stored creation time and a 384-element embedding. Company-scoped listing filters in
 * memory, while the supplier-number check runs as a store query.
 */
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core.Query;
using ErrorOr;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class PurchaseInvoiceRepository : IPurchaseInvoiceRepository
{
    private readonly ICompanyContextManager _manager;
    private readonly IEmbeddingQueue _queue;

    /// <summary>
    /// This is fetched on each access and throws InvalidOperationException when no company is
    /// selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public PurchaseInvoiceRepository(ICompanyContextManager manager, IEmbeddingQueue queue)
    {
        _manager = manager;
        _queue = queue;
    }

    public async Task<ErrorOr<PurchaseInvoice>> GetByIdAsync(PurchaseInvoiceId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.PurchaseInvoices.FindByIdAsync(id, cancellationToken);
        return doc is null
            ? Error.NotFound("PurchaseInvoice.NotFound", $"Fattura passiva con id '{id.Value}' non trovata.")
            : PurchaseInvoiceDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<PurchaseInvoice>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        var docs = await Ctx.PurchaseInvoices.AsQueryable().ToListAsync(cancellationToken);
        return MapMany(docs);
    }

    public async Task<bool> ExistsAsync(PurchaseInvoiceId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.PurchaseInvoices.FindByIdAsync(id, cancellationToken);
        return doc is not null;
    }

    public async Task<ErrorOr<PurchaseInvoice>> AddAsync(PurchaseInvoice entity, CancellationToken cancellationToken = default)
    {
        // No stored creation time exists yet, so null is passed where UpdateAsync passes the
        // stored CreatedAt.
        var doc = PurchaseInvoiceDocumentMapper.ToDocument(entity, null);
        await Ctx.PurchaseInvoices.InsertAsync(doc, cancellationToken);
        EnqueueEmbedding(entity.Id.Value.ToString());
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(PurchaseInvoice entity, CancellationToken cancellationToken = default)
    {
        // Unlike an add, an update requires the document to exist and reuses its CreatedAt and
        // embedding. A stored vector of any length other than 384 is replaced by 384 zeros.
        var existing = await Ctx.PurchaseInvoices.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound("PurchaseInvoice.NotFound", $"Fattura passiva con id '{entity.Id.Value}' non trovata.");

        var doc = PurchaseInvoiceDocumentMapper.ToDocument(entity, existing.CreatedAt);
        doc.Embedding = existing.Embedding is { Length: 384 } ? existing.Embedding : new float[384];
        await Ctx.PurchaseInvoices.UpdateAsync(doc, cancellationToken);
        EnqueueEmbedding(entity.Id.Value.ToString());
        return Result.Updated;
    }

    private void EnqueueEmbedding(string entityId)
    {
        var companyId = _manager.CurrentCompanyId?.Value.ToString();
        if (companyId is not null)
            _queue.Enqueue(new EmbeddingQueueItem(companyId, EmbeddableEntityType.PurchaseInvoice, entityId));
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(PurchaseInvoiceId id, CancellationToken cancellationToken = default)
    {
        // Existence is checked first, so a missing id yields NotFound rather than reaching the
        // store's delete.
        var exists = await ExistsAsync(id, cancellationToken);
        if (!exists)
            return Error.NotFound("PurchaseInvoice.NotFound", $"Fattura passiva con id '{id.Value}' non trovata.");

        await Ctx.PurchaseInvoices.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    public async Task<List<PurchaseInvoice>> GetByCompanyAsync(
        CompanyId companyId,
        DateOnly? from = null,
        DateOnly? to = null,
        PurchaseInvoiceStatus? status = null,
        CancellationToken cancellationToken = default)
    {
        var companyIdStr = companyId.ToString();
        // Every invoice document is loaded and then filtered in memory against the company id's
        // ToString form.
        var docs = (await Ctx.PurchaseInvoices.AsQueryable().ToListAsync(cancellationToken))
            .Where(d => d.CompanyId == companyIdStr);

        // Both date bounds are inclusive and each can be omitted, so setting from and to to the
        // same day keeps only invoices issued that day. Status is matched by the enum member's
        // name.
        if (from.HasValue)
            docs = docs.Where(d => d.IssueDate >= from.Value);
        if (to.HasValue)
            docs = docs.Where(d => d.IssueDate <= to.Value);
        if (status.HasValue)
            docs = docs.Where(d => d.Status == status.Value.ToString());

        // Results are sorted newest issue date first before mapping, and the mapped list is read
        // straight from the ErrorOr value.
        return MapMany(docs.OrderByDescending(d => d.IssueDate)).Value.ToList();
    }

    public async Task<bool> ExistsBySupplierDocumentNumberAsync(
        CompanyId companyId,
        string supplierDocumentNumber,
        DateOnly issueDate,
        CancellationToken cancellationToken = default)
    {
        var companyIdStr = companyId.ToString();
        // This matches company, supplier document number and issue date exactly, and AnyAsync
        // answers without mapping any document.
        return await Ctx.PurchaseInvoices.AsQueryable()
            .Where(d => d.CompanyId == companyIdStr &&
                        d.SupplierDocumentNumber == supplierDocumentNumber &&
                        d.IssueDate == issueDate)
            .AnyAsync(cancellationToken);
    }

    /// <summary>
    /// Maps the documents in order and returns the errors of the first one that fails, discarding
    /// anything already mapped. An empty input gives an empty list.
    /// </summary>
    private static ErrorOr<IReadOnlyList<PurchaseInvoice>> MapMany(IEnumerable<Documents.PurchaseInvoiceDocument> docs)
    {
        var list = new List<PurchaseInvoice>();
        foreach (var doc in docs)
        {
            var result = PurchaseInvoiceDocumentMapper.ToDomain(doc);
            if (result.IsError)
                return result.Errors;
            list.Add(result.Value);
        }
        return list.AsReadOnly();
    }
}
