/*
 * Stores consent records and reads them back per customer from the currently selected company's
 * database. Both reads filter on the string form of the customer id, load every matching document,
 * then order them by CollectedAt, newest first, in memory. Documents whose mapping fails are
 * skipped.
 */
using BLite.Core.Query;
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class ConsentRecordRepository : IConsentRecordRepository
{
    private readonly ICompanyContextManager _manager;
    /// <summary>
    /// Evaluated on every access, so a company switch redirects later queries; throws when no
    /// company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public ConsentRecordRepository(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<ErrorOr<ConsentRecord>> AddAsync(
        ConsentRecord record, CancellationToken ct = default)
    {
        var doc = ConsentRecordDocumentMapper.ToDocument(record);
        await Ctx.ConsentRecords.InsertAsync(doc, ct);
        // Returns the caller's record as passed, not a re-read of the stored document.
        return record;
    }
    public async Task<IReadOnlyList<ConsentRecord>> GetByCustomerAsync(
        CustomerId customerId, CancellationToken ct = default)
    {
        var customerIdStr = customerId.Value.ToString();
        var all = await Ctx.ConsentRecords.AsQueryable()
            .Where(x => x.CustomerId == customerIdStr)
            .ToListAsync(ct);

        var result = new List<ConsentRecord>(all.Count);
        foreach (var doc in all.OrderByDescending(d => d.CollectedAt))
        {
            var mapped = ConsentRecordDocumentMapper.ToDomain(doc);
            // Failed mappings are dropped without notice, so the list may hold fewer items than
            // there are matched documents.
            if (!mapped.IsError) result.Add(mapped.Value);
        }
        return result;
    }

    public async Task<ConsentRecord?> GetLatestByCustomerAsync(
        CustomerId customerId, CancellationToken ct = default)
    {
        var customerIdStr = customerId.Value.ToString();
        var all = await Ctx.ConsentRecords.AsQueryable()
            .Where(x => x.CustomerId == customerIdStr)
            .ToListAsync(ct);

        var latestDoc = all
            .OrderByDescending(d => d.CollectedAt)
            .FirstOrDefault();

        if (latestDoc is null) return null;
        var mapped = ConsentRecordDocumentMapper.ToDomain(latestDoc);
        // Only the newest document is mapped, so if it fails, null comes back even when older
        // records would map.
        return mapped.IsError ? null : mapped.Value;
    }
}
