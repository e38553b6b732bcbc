/*
 * Persists audit entries for the current company and answers lookups by customer as well as
 * filtered, paged listings. The paged and count queries share FilteredAsync, which loads every
 * entry of the company and then applies the optional filters in memory. A page and its total are
 * therefore computed from the same rules. Listings are sorted newest first by OccurredAt.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;
using static BLite.Core.Query.BLiteQueryableExtensions;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Repository per <see cref="AuditEntry"/>. Append-only: niente Update/Delete.
/// Legge e scrive sul contesto della tenant attivo.
/// </summary>
internal sealed class AuditEntryRepository : IAuditEntryRepository
{
    private readonly ICompanyContextManager _manager;

    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public AuditEntryRepository(ICompanyContextManager manager)
        => _manager = manager;

    public async Task<ErrorOr<Success>> AddAsync(AuditEntry entry, CancellationToken ct = default)
    {
        var doc = AuditEntryDocumentMapper.ToDocument(entry);
        await Ctx.AuditEntries.InsertAsync(doc, ct);
        return Result.Success;
    }

    public async Task<IReadOnlyList<AuditEntry>> GetByCustomerAsync(CustomerId customerId, CancellationToken ct = default)
    {
        // Customer ids are stored as strings, so the id's Value is converted before comparing.
        var custIdStr = customerId.Value.ToString();
        var docs = await Ctx.AuditEntries.AsQueryable()
            .Where(x => x.CustomerId == custIdStr)
            .ToListAsync(ct);

        // Sorting happens in memory after loading, newest first.
        return docs.OrderByDescending(d => d.OccurredAt)
            .Select(AuditEntryDocumentMapper.ToDomain)
            .ToList();
    }

    public async Task<IReadOnlyList<AuditEntry>> GetPagedAsync(
        int page, int pageSize,
        Guid? operatorId = null, CustomerId? customerId = null,
        AuditActionType? action = null, DateTimeOffset? from = null, DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var filtered = await FilteredAsync(operatorId, customerId, action, from, to, ct);

        // Pages are 1-based: page 3 with pageSize 20 skips 40 entries and returns entries 41 to 60
        // of the newest-first order.
        return filtered.OrderByDescending(d => d.OccurredAt)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .Select(AuditEntryDocumentMapper.ToDomain)
            .ToList();
    }

    public async Task<int> CountAsync(
        Guid? operatorId = null, CustomerId? customerId = null,
        AuditActionType? action = null, DateTimeOffset? from = null, DateTimeOffset? to = null,
        CancellationToken ct = default)
    {
        var filtered = await FilteredAsync(operatorId, customerId, action, from, to, ct);
        // Applies the same filters as GetPagedAsync, so the count matches the total across its
        // pages.
        return filtered.Count();
    }

    // Un'unica await sul contesto, poi filtri puramente in-memory.
    private async Task<List<AuditEntryDocument>> FilteredAsync(
        Guid? operatorId, CustomerId? customerId,
        AuditActionType? action, DateTimeOffset? from, DateTimeOffset? to,
        CancellationToken ct)
    {
        var docs = await Ctx.AuditEntries.AsQueryable().ToListAsync(ct);
        IEnumerable<AuditEntryDocument> q = docs;

        // Each filter applies only when its argument is given. With no arguments, every entry is
        // returned.
        if (operatorId.HasValue)
        {
            var op = operatorId.Value;
            q = q.Where(d => d.OperatorId == op);
        }

        if (customerId is not null)
        {
            var cust = customerId;
            q = q.Where(d => d.CustomerId == cust.Value.ToString());
        }

        if (action.HasValue)
        {
            var act = action.Value;
            // Actions are stored as enum names and compared through ToString().
            q = q.Where(d => d.Action == act.ToString());
        }

        if (from.HasValue)
        {
            var f = from.Value;
            // Both date bounds are inclusive and compared in UTC, so an offset such as +02:00 is
            // converted before comparing.
            q = q.Where(d => d.OccurredAt >= f.UtcDateTime);
        }

        if (to.HasValue)
        {
            var t = to.Value;
            q = q.Where(d => d.OccurredAt <= t.UtcDateTime);
        }

        return q.ToList();
    }
}
