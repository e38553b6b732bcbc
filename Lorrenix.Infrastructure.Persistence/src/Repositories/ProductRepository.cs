/*
 * Reads and writes product documents in the currently selected company's database, converting them
 * to and from domain products with ProductDocumentMapper. Queries skip archived products and sort
 * by name. Each insert or update also queues the product for embedding under the current company
 * id. An update keeps any stored 384-element embedding.
 */
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Repositories;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class ProductRepository : IProductRepository
{
    private readonly ICompanyContextManager _manager;
    private readonly IEmbeddingQueue _queue;

    /// <summary>
    /// This is resolved on every access, so each call works on whichever company database is
    /// current at that moment. With none selected it throws InvalidOperationException before any
    /// read or write.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public ProductRepository(ICompanyContextManager manager, IEmbeddingQueue queue)
    {
        _manager = manager;
        _queue = queue;
    }

    public async Task<List<Product>> GetByCategoryAsync(CategoryId categoryId, CancellationToken cancellationToken = default)
    {
        // Documents hold the category as a string, so the id's Value is compared in its string
        // form.
        var categoryIdStr = categoryId.Value.ToString();
        var docs = await Ctx.Products
            .AsQueryable()
            .Where(p => p.CategoryId == categoryIdStr && !p.IsArchived)
            .OrderBy(p => p.Name)
            .ToListAsync(cancellationToken);
        return docs.Select(ProductDocumentMapper.ToDomain).ToList();
    }

    public async Task<List<Product>> SearchAsync(string query, CancellationToken cancellationToken = default)
    {
        // Matching is case-insensitive because both the term and each field are lowered. A null
        // query throws here. InternalCode is optional, so it is tested for null before it is
        // lowered.
        var term = query.ToLowerInvariant();
        var docs = await Ctx.Products
            .AsQueryable()
            .Where(p => !p.IsArchived &&
                        (p.Name.ToLower().Contains(term) ||
                         p.Description.ToLower().Contains(term) ||
                         (p.InternalCode != null && p.InternalCode.ToLower().Contains(term))))
            .OrderBy(p => p.Name)
            .ToListAsync(cancellationToken);
        return docs.Select(ProductDocumentMapper.ToDomain).ToList();
    }

    public async Task<Product?> FindByIdAsync(ProductId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Products.FindByIdAsync(id, cancellationToken);
        return doc is null ? null : ProductDocumentMapper.ToDomain(doc);
    }

    public async Task AddAsync(Product product, CancellationToken cancellationToken = default)
    {
        var doc = ProductDocumentMapper.ToDocument(product);
        await Ctx.Products.InsertAsync(doc, cancellationToken);
        EnqueueEmbedding(product.Id.Value.ToString());
    }

    public async Task UpdateAsync(Product product, CancellationToken cancellationToken = default)
    {
        // The stored document is read only to carry over its embedding. A stored 384-element
        // vector is kept, any other stored value becomes 384 zeros, and with no stored document
        // the mapped value is left as it is.
        var existing = await Ctx.Products.FindByIdAsync(product.Id, cancellationToken);
        var doc = ProductDocumentMapper.ToDocument(product);
        if (existing is not null)
            doc.Embedding = existing.Embedding is { Length: 384 } ? existing.Embedding : new float[384];
        await Ctx.Products.UpdateAsync(doc, cancellationToken);
        EnqueueEmbedding(product.Id.Value.ToString());
    }

    private void EnqueueEmbedding(string entityId)
    {
        // With no current company id nothing is queued, and the insert or update that already ran
        // still stands.
        var companyId = _manager.CurrentCompanyId?.Value.ToString();
        if (companyId is not null)
            _queue.Enqueue(new EmbeddingQueueItem(companyId, EmbeddableEntityType.Product, entityId));
    }
}
