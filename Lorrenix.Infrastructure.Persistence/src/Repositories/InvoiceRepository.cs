/*
 * Stores and reads invoices for the currently selected company, converting between domain Invoice
 * objects and stored InvoiceDocument records through InvoiceDocumentMapper. Every operation gets
 * the database context from the company manager at call time, so one repository instance follows
 * company switches. Add and update each queue an embedding job for the invoice, and update keeps
 * the stored creation time and an existing vector. Lookups by id return NotFound errors. List
 * queries fail as a whole on the first mapping error, while semantic search skips documents that
 * fail to map.
 */
using BLite.Core;
using BLite.Core.Query;
using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class InvoiceRepository(
    ICompanyContextManager manager,
    IEmbeddingQueue queue) : IInvoiceRepository
{
    /// <summary>
    /// This is re-read on every access, so each call uses whichever company is current at that
    /// moment. It throws instead of returning an error when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx =>
        manager.Current ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    // -- IRepository<InvoiceId, Invoice> --

    public async Task<ErrorOr<Invoice>> GetByIdAsync(InvoiceId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Invoices.FindByIdAsync(id, cancellationToken);
        return doc is null
            ? Error.NotFound("Invoice.NotFound", $"Fattura con id '{id.Value}' non trovata.")
            : InvoiceDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        // Returns every invoice in the current company's collection with no filter.
        var docs = await Ctx.Invoices.AsQueryable().ToListAsync(cancellationToken);
        return await MapManyAsync(docs);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetByYearAsync(int year, CancellationToken cancellationToken = default)
    {
        // The whole collection is loaded and then filtered by issue year and sorted in memory, so
        // the cost grows with all invoices, not only that year's.
        var all = await Ctx.Invoices.AsQueryable().ToListAsync(cancellationToken);
        var filtered = all
            .Where(d => d.IssueDate.Year == year)
            .OrderBy(d => d.IssueDate)
            .ToList();
        return await MapManyAsync(filtered);
    }

    public async Task<bool> ExistsAsync(InvoiceId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Invoices.FindByIdAsync(id, cancellationToken);
        return doc is not null;
    }

    public async Task<ErrorOr<Invoice>> AddAsync(Invoice entity, CancellationToken cancellationToken = default)
    {
        var doc = InvoiceDocumentMapper.ToDocument(entity);
        // The embedding job is queued only after the insert has been awaited. If the insert
        // throws, nothing is queued.
        await Ctx.Invoices.InsertAsync(doc, cancellationToken);
        EnqueueEmbedding(entity.Id.Value.ToString());
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(Invoice entity, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.Invoices.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
        {
            return Error.NotFound("Invoice.NotFound", $"Fattura con id '{entity.Id.Value}' non trovata.");
        }

        // Preserva CreatedAt lato DB e l'Embedding esistente se valido, altrimenti un vettore vuoto;
        // l'indexer lo aggiorna comunque in background.
        var doc = InvoiceDocumentMapper.ToDocument(entity, existing.CreatedAt);
        // A stored vector is reused only if it has exactly 384 entries. A null vector or one of
        // any other length, such as 256, is replaced by 384 zeros.
        doc.Embedding = (existing.Embedding is not null && existing.Embedding.Length == 384)
            ? existing.Embedding
            : new float[384];
        await Ctx.Invoices.UpdateAsync(doc, cancellationToken);
        EnqueueEmbedding(entity.Id.Value.ToString());
        return Result.Updated;
    }

    /// <summary>
    /// Nothing is queued when no company is selected. The job is keyed by company id, entity type
    /// and the invoice id as a string.
    /// </summary>
    private void EnqueueEmbedding(string entityId)
    {
        var companyId = manager.CurrentCompanyId?.Value.ToString();
        if (companyId is not null)
        {
            queue.Enqueue(new EmbeddingQueueItem(companyId, EmbeddableEntityType.Invoice, entityId));
        }
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(InvoiceId id, CancellationToken cancellationToken = default)
    {
        // This adds a separate lookup before the delete, so a missing id yields NotFound instead
        // of reaching DeleteAsync.
        if (!await ExistsAsync(id, cancellationToken))
        {
            return Error.NotFound("Invoice.NotFound", $"Fattura con id '{id.Value}' non trovata.");
        }

        await Ctx.Invoices.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    // -- IInvoiceRepository specific queries --

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetByCustomerAsync(CustomerId customerId, CancellationToken cancellationToken = default)
    {
        // The customer id is compared as its ToString form, which must match how CustomerId is
        // written into the document.
        var docs = await Ctx.Invoices.AsQueryable()
            .Where(d => d.CustomerId == customerId.ToString())
            .ToListAsync(cancellationToken);
        return await MapManyAsync(docs);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetByStatusAsync(InvoiceStatus status, CancellationToken cancellationToken = default)
    {
        // The enum name is computed once outside the lambda, so the query compares against a plain
        // string value.
        var statusStr = status.ToString();
        var docs = await Ctx.Invoices.AsQueryable()
            .Where(d => d.Status == statusStr)
            .ToListAsync(cancellationToken);
        return await MapManyAsync(docs);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetByCompanyAndYearAsync(CompanyId companyId, int year, CancellationToken cancellationToken = default)
    {
        var companyIdStr = companyId.ToString();
        // Matching on company id and year happens in memory after loading all documents, as in
        // GetByYearAsync.
        var all = await Ctx.Invoices.AsQueryable().ToListAsync(cancellationToken);
        var filtered = all
            .Where(d => d.CompanyId == companyIdStr && d.IssueDate.Year == year)
            .OrderBy(d => d.IssueDate)
            .ToList();
        return await MapManyAsync(filtered);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> GetEligibleForStsAsync(DateOnly fromDate, CancellationToken cancellationToken = default)
    {
        var deliveredStr = InvoiceStatus.Delivered.ToString();
        var acceptedStr = InvoiceStatus.Accepted.ToString();
        var sentStr = InvoiceStatus.Sent.ToString();

        // Stati del tracciamento SdI che chiudono l'invio di una fattura in stato Sent.
        // Un invio fresco (Sent) senza esito SdI NON è ancora prova di consegna, quindi escluso.
        string[] terminalSdiStati = ["CONS", "NONC", "ACCE", "DECO"];

        // Only the date bound is applied in the query. The other conditions run in memory on the
        // returned documents.
        var all = await Ctx.Invoices.AsQueryable()
            .Where(d => d.IssueDate >= fromDate)
            .ToListAsync(cancellationToken);
        // An invoice qualifies if it has not yet been queued for STS and its customer has a fiscal
        // code but no VAT id. Its status must also be Delivered or Accepted, or Sent with a
        // terminal SdI state. For example, Sent with LastStato "cons" passes because the match
        // ignores case, while Sent with a null LastStato becomes an empty string and is excluded.
        var filtered = all
            .Where(d => d.Customer is not null
                    && !d.EnqueuedSts
                    && !string.IsNullOrWhiteSpace(d.Customer.FiscalCode)
                    && string.IsNullOrWhiteSpace(d.Customer.VatId)
                    && (d.Status == deliveredStr
                        || d.Status == acceptedStr
                        || (d.Status == sentStr
                            && d.SdiTracking is not null
                            && terminalSdiStati.Contains(d.SdiTracking.LastStato ?? string.Empty, StringComparer.OrdinalIgnoreCase))))
            .OrderBy(d => d.IssueDate)
            .ToList();
        return await MapManyAsync(filtered);
    }

    public async Task<ErrorOr<IReadOnlyList<Invoice>>> SemanticSearchAsync(float[] queryVector, int k, CancellationToken cancellationToken = default)
    {
        var results = new List<Invoice>();
        // The cancellation token is not passed to the search. It is checked before each result is
        // mapped, so cancellation takes effect between results.
        await foreach (var doc in Ctx.Invoices.VectorSearchAsync("idx_invoice_embedding", queryVector, k, 100))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var result = InvoiceDocumentMapper.ToDomain(doc);
            // Documents that fail to map are dropped without an error, so fewer than k invoices
            // may come back.
            if (!result.IsError)
            {
                results.Add(result.Value);
            }
        }

        return results.AsReadOnly();
    }

    /// <summary>
    /// Mapping stops at the first failing document and returns only its errors, discarding the
    /// invoices already mapped. Empty input gives an empty list. The work is synchronous and
    /// wrapped in a completed task.
    /// </summary>
    private static Task<ErrorOr<IReadOnlyList<Invoice>>> MapManyAsync(IEnumerable<InvoiceDocument> docs)
    {
        var invoices = new List<Invoice>();
        foreach (var doc in docs)
        {
            var mapped = InvoiceDocumentMapper.ToDomain(doc);
            if (mapped.IsError)
            {
                return Task.FromResult<ErrorOr<IReadOnlyList<Invoice>>>(mapped.Errors);
            }

            invoices.Add(mapped.Value);
        }

        return Task.FromResult<ErrorOr<IReadOnlyList<Invoice>>>(invoices.AsReadOnly());
    }
}
