/*
 * Persists customers as documents in the currently selected company's database context and
 * converts them to domain objects through CustomerDocumentMapper, reporting absent records as
 * NotFound errors. Every operation reads the context through Ctx at call time, so a company must
 * be selected before any method runs, or an InvalidOperationException is thrown. Inserts and
 * updates then queue an embedding job for the customer, tagged with the current company, and
 * SemanticSearchAsync queries a vector index over the stored embeddings. Name search, supplier
 * listing and vector search convert the loaded documents in memory.
 */
using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;
using Lorrenix.Infrastructure.Persistence.Context;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Implementazione SCOPED del repository dei clienti su BLite.
/// Il context viene risolto pigramente dal <see cref="ICompanyContextManager"/>,
/// così un'istanza scoped può essere creata in anticipo senza fallire.
/// Il filtro della ricerca per nome viene eseguito in memoria.
/// </summary>
internal sealed class CustomerRepository : ICustomerRepository
{
    private readonly ICompanyContextManager _manager;
    private readonly IEmbeddingQueue _queue;
    /// <summary>
    /// Evaluated on every access rather than captured in the constructor, so a change of selected
    /// company is seen by later calls on the same instance.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public CustomerRepository(
        ICompanyContextManager manager,
        IEmbeddingQueue queue)
    {
        _manager = manager;
        _queue = queue;
    }

    public async Task<ErrorOr<Customer>> GetByIdAsync(CustomerId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Customers.FindByIdAsync(id, cancellationToken);
        if (doc is null)
        {
            return Error.NotFound("Customer.NotFound", $"Cliente con id '{id.Value}' non trovato.");
        }

        // The mapper returns an ErrorOr, so a document that cannot be converted comes back as its
        // mapping errors rather than a customer.
        return CustomerDocumentMapper.ToDomain(doc);
    }

    /// <inheritdoc/>
    public async Task<ErrorOr<IReadOnlyList<Customer>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        var docs = await Ctx.Customers
            .AsQueryable()
            .ToListAsync(cancellationToken);

        var list = new List<Customer>();
        foreach (var d in docs)
        {
            var result = CustomerDocumentMapper.ToDomain(d);
            // All or nothing: one document that fails to map discards the partly built list and
            // returns only that document's errors.
            if (result.IsError)
            {
                return result.Errors;
            }
            list.Add(result.Value!);
        }

        return list.AsReadOnly();
    }

    public async Task<bool> ExistsAsync(CustomerId id, CancellationToken cancellationToken = default)
        => await Ctx.Customers.FindByIdAsync(id, cancellationToken) != null;

    public async Task<ErrorOr<Customer>> AddAsync(Customer entity, CancellationToken cancellationToken = default)
    {
        var doc = CustomerDocumentMapper.ToDocument(entity);
        await Ctx.Customers.InsertAsync(doc, cancellationToken);
        // Queued only after InsertAsync completes; if the insert throws, no embedding job is
        // queued.
        EnqueueEmbedding(entity.Id.Value.ToString());
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(Customer entity, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.Customers.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
        {
            return Error.NotFound("Customer.NotFound", $"Cliente con id '{entity.Id.Value}' non trovato.");
        }

        // Passes the stored CreatedAt into the new document so the update carries the original
        // creation time forward.
        var doc = CustomerDocumentMapper.ToDocument(entity, existing.CreatedAt);
        // Keeps the stored vector only when it has exactly 384 floats; a null or differently sized
        // one is replaced by a zeroed 384-float array, so the written document always carries that
        // length.
        doc.Embedding = existing.Embedding?.Length == 384 ? existing.Embedding : new float[384];
        await Ctx.Customers.UpdateAsync(doc, cancellationToken);
        EnqueueEmbedding(entity.Id.Value.ToString());
        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(CustomerId id, CancellationToken cancellationToken = default)
    {
        // Checks first so a missing id returns NotFound instead of reaching DeleteAsync.
        var exists = await ExistsAsync(id, cancellationToken);
        if (!exists)
        {
            return Error.NotFound("Customer.NotFound", $"Cliente con id '{id.Value}' non trovato.");
        }

        await Ctx.Customers.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    /// Ricerca per nome / codice fiscale (implementazione full-scan).
    public async Task<ErrorOr<IReadOnlyList<Customer>>> SearchByNameAsync(string searchTerm, CancellationToken cancellationToken = default)
    {
        var all = await GetAllAsync(cancellationToken);
        if (all.IsError)
        {
            return all.Errors;
        }

        // A customer matches when its display name or fiscal code contains the term, ignoring
        // case; a null name, billing info or fiscal code just makes that branch false. For
        // example, "ros" matches "Rossi Srl", and an empty term matches every customer with a
        // display name.
        var filtered = all.Value
            .Where(c => c.DisplayName?.Contains(searchTerm, StringComparison.OrdinalIgnoreCase) == true
                     || c.BillingInfo?.FiscalCode?.Value.Contains(searchTerm, StringComparison.OrdinalIgnoreCase) == true)
            .ToList();
        // Sorted by display name with ordinal, case-insensitive comparison.
        return filtered.OrderBy(c => c.DisplayName, StringComparer.OrdinalIgnoreCase).ToList().AsReadOnly();
    }

    public async Task<ErrorOr<Customer>> GetByFiscalCodeAsync(FiscalCode fiscalCode, CancellationToken cancellationToken = default)
    {
        // Exact comparison against the stored string; if several documents share the code, only
        // the first returned is mapped.
        var doc = await Ctx.Customers
            .AsQueryable()
            .Where(c => c.FiscalCode == fiscalCode.Value)
            .FirstOrDefaultAsync(cancellationToken);
        if (doc is null)
        {
            return Error.NotFound("Customer.NotFound", $"Nessun cliente trovato con codice fiscale '{fiscalCode.Value}'.");
        }

        return CustomerDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<Customer>> GetByVatNumberAsync(VatNumber vatNumber, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Customers
            .AsQueryable()
            .Where(c => c.VatNumber == vatNumber.Value)
            .FirstOrDefaultAsync(cancellationToken);
        if (doc is null)
        {
            return Error.NotFound("Customer.NotFound", $"Nessun cliente trovato con partita IVA '{vatNumber.Value}'.");
        }

        return CustomerDocumentMapper.ToDomain(doc);
    }

    private void EnqueueEmbedding(string entityId)
    {
        // With no current company id, nothing is queued, yet the insert or update that called this
        // has already succeeded.
        var companyId = _manager.CurrentCompanyId?.Value.ToString();
        if (companyId is not null)
        {
            _queue.Enqueue(new EmbeddingQueueItem(companyId, EmbeddableEntityType.Customer, entityId));
        }
    }

    public async Task<ErrorOr<IReadOnlyList<Customer>>> GetSuppliersAsync(CancellationToken cancellationToken = default)
    {
        // Filters on the stored supplier flag, then maps with the same all-or-nothing rule as
        // GetAllAsync.
        var docs = await Ctx.Customers
            .AsQueryable()
            .Where(c => c.IsSupplier)
            .ToListAsync(cancellationToken);

        var list = new List<Customer>();
        foreach (var d in docs)
        {
            var result = CustomerDocumentMapper.ToDomain(d);
            if (result.IsError)
            {
                return result.Errors;
            }

            list.Add(result.Value!);
        }

        return list.AsReadOnly();
    }

    public async Task<ErrorOr<IReadOnlyList<Customer>>> SemanticSearchAsync(
        float[] queryVector,
        int k,
        CancellationToken cancellationToken = default)
    {
        var list = new List<Customer>();

        // Requests the k nearest documents from the named index, with efSearch fixed at 100.
        await foreach (var doc in Ctx.Customers.VectorSearchAsync(
            indexName: "idx_customer_embedding",
            queryVector: queryVector,
            k: k,
            efSearch: 100))
        {
            // The token is not passed to VectorSearchAsync; it is only checked as each result is
            // yielded.
            cancellationToken.ThrowIfCancellationRequested();
            var result = CustomerDocumentMapper.ToDomain(doc);
            // Unlike GetAllAsync, documents that fail to map are skipped silently, so fewer than k
            // customers may be returned.
            if (!result.IsError)
            {
                list.Add(result.Value);
            }
        }

        return list.AsReadOnly();
    }
}
