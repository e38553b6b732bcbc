/*
 * Runs a background worker that fills in missing text embeddings for the current company's
 * records. After a startup delay it scans customers, invoices, purchase invoices, products,
 * appointment resources and future appointments, queuing each one with no stored vector. It then
 * reads items from the shared queue one at a time, builds the entity's text, generates a vector
 * and writes it back to a freshly reloaded copy. Start and StopAsync share the token source and
 * loop task, and Dispose stops the loop synchronously.
 */
using BLite.Core.Query;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Embedding;

namespace Lorrenix.Services;

public sealed class EmbeddingBackgroundService : IDisposable
{
    /// <summary>
    /// Task.Delay in RunAsync honours the token, so stopping during these 20 seconds ends the loop
    /// before any scan runs.
    /// </summary>
    public static readonly TimeSpan StartupDelay = TimeSpan.FromSeconds(20);

    private readonly IEmbeddingQueue _queue;
    private readonly ITextEmbeddingService _embedding;
    private readonly ICompanyContextManager _contextManager;
    private readonly ILogger<EmbeddingBackgroundService> _logger;

    /// <summary>
    /// _cts and _loop are set together in Start and cleared together in StopAsync; a non-null _loop
    /// means the worker is running.
    /// </summary>
    private CancellationTokenSource? _cts;
    private Task? _loop;

    public EmbeddingBackgroundService(
        IEmbeddingQueue queue,
        ITextEmbeddingService embedding,
        ICompanyContextManager contextManager,
        ILogger<EmbeddingBackgroundService> logger)
    {
        _queue = queue;
        _embedding = embedding;
        _contextManager = contextManager;
        _logger = logger;
    }

    public void Start()
    {
        // A second Start while the loop exists does nothing; once StopAsync has cleared _loop,
        // Start can launch a new loop.
        if (_loop is not null)
            return;
        _cts = new CancellationTokenSource();
        _loop = Task.Run(() => RunAsync(_cts.Token));
        _logger.LogInformation("Embedding background service avviato.");
    }

    public async Task StopAsync()
    {
        // StopAsync does nothing if the worker was never started or is already stopped.
        if (_cts is null)
            return;
        try
        {
            // The loop is awaited after cancelling so that the token source is disposed only once
            // RunAsync has finished using its token.
            await _cts.CancelAsync();
            if (_loop is not null)
                try { await _loop; } catch (OperationCanceledException) { }
        }
        finally
        {
            // Running in finally resets the state even if awaiting the loop throws, so a later
            // Start is not blocked.
            _cts.Dispose();
            _cts = null;
            _loop = null;
            _logger.LogInformation("Embedding background service fermato.");
        }
    }

    /// <summary>
    /// The steps run in order: delay, one scan, then queue processing until cancelled. Cancellation
    /// at any step ends the method quietly.
    /// </summary>
    private async Task RunAsync(CancellationToken ct)
    {
        try
        {
            await Task.Delay(StartupDelay, ct);
            await ScanCurrentCompanyAsync(ct);
            await ProcessQueueAsync(ct);
        }
        catch (OperationCanceledException) { /* shutdown */ }
    }

    /// <summary>
    /// With no current context or company, nothing is queued and RunAsync moves straight on to
    /// queue processing.
    /// </summary>
    private async Task ScanCurrentCompanyAsync(CancellationToken ct)
    {
        var ctx = _contextManager.Current;
        var companyId = _contextManager.CurrentCompanyId;
        if (ctx is null || companyId is null)
            return;
        try
        {
            // Items carry the company id as a string; ProcessItemAsync compares it with the
            // current company and drops items whose company is no longer current.
            var cid = companyId.Value.ToString();
            // A single timestamp is taken so the appointment filter uses one cutoff for the whole
            // scan.
            var nowTicks = DateTimeOffset.UtcNow.Ticks;

            var customers = await ctx.Customers.AsQueryable().ToListAsync(ct);
            // Whole collections are loaded and filtered in memory by a missing Embedding (the mappers
            // read a stored null back as empty), so a record only comes back in a later scan while it
            // still lacks a vector.
            foreach (var doc in customers.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.Customer, doc.Id.Value.ToString()));

            var invoices = await ctx.Invoices.AsQueryable().ToListAsync(ct);
            foreach (var doc in invoices.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.Invoice, doc.Id.Value.ToString()));

            var purchaseInvoices = await ctx.PurchaseInvoices.AsQueryable().ToListAsync(ct);
            foreach (var doc in purchaseInvoices.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.PurchaseInvoice, doc.Id.Value.ToString()));

            var products = await ctx.Products.AsQueryable().ToListAsync(ct);
            foreach (var doc in products.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.Product, doc.Id.Value.ToString()));

            // Resources and appointments are queued by their plain Id, while the other types use
            // Id.Value; the matching Process methods parse the string back in the same way.
            var resources = await ctx.AppointmentResources.AsQueryable().ToListAsync(ct);
            foreach (var doc in resources.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.AppointmentResource, doc.Id.ToString()));

            // Only appointments starting after the cutoff are loaded, and this filter runs in the
            // query rather than in memory; ProcessAppointmentAsync applies the same rule again.
            var appointments = await ctx.Appointments.AsQueryable().Where(a => a.StartTicks > nowTicks).ToListAsync(ct);
            foreach (var doc in appointments.Where(d => d.Embedding is not { Length: > 0 }))
                _queue.Enqueue(new EmbeddingQueueItem(cid, EmbeddableEntityType.Appointment, doc.Id.ToString()));

            // The counts repeat the missing-Embedding filter over the same lists, so they match what
            // was just queued.
            _logger.LogInformation(
                "Scan embedding: {C}C {I}I {PI}PI {P}P {R}R {A}A accodati.",
                customers.Count(d => d.Embedding is not { Length: > 0 }),
                invoices.Count(d => d.Embedding is not { Length: > 0 }),
                purchaseInvoices.Count(d => d.Embedding is not { Length: > 0 }),
                products.Count(d => d.Embedding is not { Length: > 0 }),
                resources.Count(d => d.Embedding is not { Length: > 0 }),
                appointments.Count(d => d.Embedding is not { Length: > 0 }));
        }
        catch (OperationCanceledException) { throw; }
        catch (Exception ex)
        {
            // Other errors are logged and swallowed so queue processing still starts; items queued
            // before the failure remain in the queue.
            _logger.LogError(ex, "Errore scan iniziale embedding.");
        }
    }

    private async Task ProcessQueueAsync(CancellationToken ct)
    {
        // Items are handled sequentially. A failing item is logged and skipped, while cancellation
        // propagates up to RunAsync.
        await foreach (var item in _queue.DequeueAllAsync(ct))
        {
            try
            {
                await ProcessItemAsync(item, ct);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Errore elaborazione embedding {Type}/{Id}.", item.Type, item.EntityId);
            }
        }
    }

    private async Task ProcessItemAsync(EmbeddingQueueItem item, CancellationToken ct)
    {
        // While the embedding service is not ready, items are dropped rather than requeued, so
        // their records keep no vector until they are queued again.
        if (!_embedding.IsReady)
            return;
        var ctx = _contextManager.Current;
        if (ctx is null)
            return;
        var currentCompanyId = _contextManager.CurrentCompanyId;
        // If there is no current company, the null-conditional yields null, which never equals the
        // item's non-null company string, so the item is dropped.
        if (currentCompanyId?.Value.ToString() != item.CompanyId)
            return;

        // An entity type without a case falls through, and nothing is written for it.
        switch (item.Type)
        {
            case EmbeddableEntityType.Customer:
                await ProcessCustomerAsync(ctx, item.EntityId, ct);
                break;
            case EmbeddableEntityType.Invoice:
                await ProcessInvoiceAsync(ctx, item.EntityId, ct);
                break;
            case EmbeddableEntityType.PurchaseInvoice:
                await ProcessPurchaseInvoiceAsync(ctx, item.EntityId, ct);
                break;
            case EmbeddableEntityType.Product:
                await ProcessProductAsync(ctx, item.EntityId, ct);
                break;
            case EmbeddableEntityType.AppointmentResource:
                await ProcessResourceAsync(ctx, item.EntityId, ct);
                break;
            case EmbeddableEntityType.Appointment:
                await ProcessAppointmentAsync(ctx, item.EntityId, ct);
                break;
        }
    }

    /// <summary>
    /// Every Process method follows the same steps: parse the id, load the record, build its text,
    /// generate the vector, reload and save. A malformed id makes Parse throw, and
    /// ProcessQueueAsync logs that as an item error.
    /// </summary>
    private async Task ProcessCustomerAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        var cid = new CustomerId(Ulid.Parse(id));
        var doc = await ctx.Customers.FindByIdAsync(cid, ct);
        if (doc is null)
            return;
        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildCustomerText(doc));
        // The record is read again before writing, so changes saved between the two reads are kept
        // rather than overwritten by the older copy. If the record was deleted in the meantime,
        // nothing is written.
        var fresh = await ctx.Customers.FindByIdAsync(cid, ct);
        if (fresh is null)
            return;
        fresh.Embedding = embedding;
        await ctx.Customers.UpdateAsync(fresh, ct);
    }

    private async Task ProcessInvoiceAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        var iid = new InvoiceId(Ulid.Parse(id));
        var doc = await ctx.Invoices.FindByIdAsync(iid, ct);
        if (doc is null)
            return;
        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildInvoiceText(doc));
        var fresh = await ctx.Invoices.FindByIdAsync(iid, ct);
        if (fresh is null)
            return;
        fresh.Embedding = embedding;
        await ctx.Invoices.UpdateAsync(fresh, ct);
    }

    private async Task ProcessPurchaseInvoiceAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        var piid = new PurchaseInvoiceId(Ulid.Parse(id));
        var doc = await ctx.PurchaseInvoices.FindByIdAsync(piid, ct);
        if (doc is null)
            return;
        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildPurchaseInvoiceText(doc));
        var fresh = await ctx.PurchaseInvoices.FindByIdAsync(piid, ct);
        if (fresh is null)
            return;
        fresh.Embedding = embedding;
        await ctx.PurchaseInvoices.UpdateAsync(fresh, ct);
    }

    private async Task ProcessProductAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        // Product ids wrap a Guid, unlike the Ulid-based ids of customers and invoices.
        var pid = new ProductId(Guid.Parse(id));
        var doc = await ctx.Products.FindByIdAsync(pid, ct);
        if (doc is null)
            return;
        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildProductText(doc));
        var fresh = await ctx.Products.FindByIdAsync(pid, ct);
        if (fresh is null)
            return;
        fresh.Embedding = embedding;
        await ctx.Products.UpdateAsync(fresh, ct);
    }

    private async Task ProcessResourceAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        // Resource ids are plain Guids with no wrapper type.
        var rid = Guid.Parse(id);
        var doc = await ctx.AppointmentResources.FindByIdAsync(rid, ct);
        if (doc is null)
            return;
        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildAppointmentResourceText(doc));
        var fresh = await ctx.AppointmentResources.FindByIdAsync(rid, ct);
        if (fresh is null)
            return;
        fresh.Embedding = embedding;
        await ctx.AppointmentResources.UpdateAsync(fresh, ct);
    }

    private async Task ProcessAppointmentAsync(Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext ctx, string id, CancellationToken ct)
    {
        var aid = Guid.Parse(id);
        var doc = await ctx.Appointments.FindByIdAsync(aid, ct);
        if (doc is null)
            return;

        var nowTicks = DateTimeOffset.UtcNow.Ticks;
        // An appointment whose start is now or already past gets no vector; the cutoff is taken
        // again at processing time, so an appointment queued as future may be skipped here.
        if (doc.StartTicks <= nowTicks)
            return;

        // Enrich with resource and product names
        List<string>? resourceNames = null;
        // All resources are loaded and filtered in memory by the appointment's ids. Ids with no
        // matching resource simply contribute no name, and resourceNames stays null when the
        // appointment lists no resources.
        if (doc.ResourceIds.Count > 0)
        {
            var resources = await ctx.AppointmentResources.AsQueryable().ToListAsync(ct);
            resourceNames = resources
                .Where(r => doc.ResourceIds.Contains(r.Id))
                .Select(r => r.Name)
                .ToList();
        }

        string? productName = null;
        if (doc.ProductId.HasValue)
        {
            // A product id that finds no product leaves productName null, and the text is built
            // without it.
            var product = await ctx.Products.FindByIdAsync(new ProductId(doc.ProductId.Value), ct);
            productName = product?.Name;
        }

        var embedding = _embedding.GenerateEmbedding(EntityTextBuilder.BuildAppointmentText(doc, resourceNames, productName));

        // Re-check date on fresh document in case it passed meanwhile
        var fresh = await ctx.Appointments.FindByIdAsync(aid, ct);
        if (fresh is null || fresh.StartTicks <= DateTimeOffset.UtcNow.Ticks)
            return;
        fresh.Embedding = embedding;
        await ctx.Appointments.UpdateAsync(fresh, ct);
    }

    public void Dispose()
    {
        // Dispose blocks on StopAsync and swallows any error. It also works on an instance that
        // was never started, because StopAsync returns at once when _cts is null.
        try { StopAsync().GetAwaiter().GetResult(); }
        catch { /* best-effort */ }
    }
}
