/*
 * Stores and queries data subject requests in the currently selected company's database,
 * converting stored documents to domain objects and back through DataSubjectRequestDocumentMapper.
 * Every operation goes through Ctx, so it needs a selected company. Single-entity reads, updates
 * and deletes report a missing request as an ErrorOr NotFound error with code "DSR.NotFound". The
 * list queries return plain lists, and an empty store gives an empty list. Status and overdue
 * filtering run in memory after every document has been loaded. The customer filter is applied in
 * the query itself.
 */
using BLite.Core.Query;
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Implementazione BLite di <see cref="IDataSubjectRequestRepository"/>.
/// </summary>
internal sealed class DataSubjectRequestRepository : IDataSubjectRequestRepository
{
    private readonly ICompanyContextManager _manager;
    /// <summary>
    /// Current is read again on every access, so each call uses whichever company is selected at
    /// that moment. If no company is selected, the call fails with InvalidOperationException.
    /// DeleteAsync reads Ctx twice: once inside ExistsAsync and once for the delete itself.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public DataSubjectRequestRepository(ICompanyContextManager manager) => _manager = manager;

    // ─── IRepository<DataSubjectRequestId, DataSubjectRequest> ──────────

    public async Task<ErrorOr<DataSubjectRequest>> GetByIdAsync(
        DataSubjectRequestId id, CancellationToken cancellationToken = default)
    {
        var document = await Ctx.DataSubjectRequests.FindByIdAsync(id, cancellationToken);

        if (document is null)
            return Error.NotFound("DSR.NotFound", $"Richiesta '{id.Value}' non trovata.");

        return DataSubjectRequestDocumentMapper.ToDomain(document);
    }

    public async Task<ErrorOr<IReadOnlyList<DataSubjectRequest>>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        var requests = await Ctx.DataSubjectRequests.AsQueryable()
            .ToListAsync(cancellationToken);
        // Wraps the list as a success value. An empty collection yields an empty list, not an
        // error.
        return ErrorOrFactory.From<IReadOnlyList<DataSubjectRequest>>(
            requests.Select(DataSubjectRequestDocumentMapper.ToDomain).ToList());
    }

    public async Task<bool> ExistsAsync(
        DataSubjectRequestId id, CancellationToken cancellationToken = default)
        => await Ctx.DataSubjectRequests.FindByIdAsync(id, cancellationToken) is not null;

    public async Task<ErrorOr<DataSubjectRequest>> AddAsync(
        DataSubjectRequest entity, CancellationToken cancellationToken = default)
    {
        var document = DataSubjectRequestDocumentMapper.ToDocument(entity);
        // No duplicate check is made here. The method returns the caller's entity, not a copy read
        // back from the store.
        await Ctx.DataSubjectRequests.InsertAsync(document, cancellationToken);
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(
        DataSubjectRequest entity, CancellationToken cancellationToken = default)
    {
        // The lookup comes first so that a missing id returns NotFound. Without it, the
        // collection's update would run against a document that is absent.
        var existing = await Ctx.DataSubjectRequests.FindByIdAsync(entity.Id, cancellationToken);

        if (existing is null)
            return Error.NotFound("DSR.NotFound", $"Richiesta '{entity.Id.Value}' non trovata.");

        var document = DataSubjectRequestDocumentMapper.ToDocument(entity);
        await Ctx.DataSubjectRequests.UpdateAsync(document, cancellationToken);
        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(
        DataSubjectRequestId id, CancellationToken cancellationToken = default)
    {
        if (!await ExistsAsync(id, cancellationToken))
            return Error.NotFound("DSR.NotFound", $"Richiesta '{id.Value}' non trovata.");

        await Ctx.DataSubjectRequests.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    // ─── IDataSubjectRequestRepository ──────────────────────────────────

    public async Task<IReadOnlyList<DataSubjectRequest>> GetFilteredAsync(
        DataSubjectRequestStatus? status = null,
        CancellationToken ct = default)
    {
        // The variable is declared as IEnumerable so the status filter below can replace it with a
        // lazy Where over the already loaded list.
        IEnumerable<DataSubjectRequestDocument> requests = await Ctx.DataSubjectRequests.AsQueryable()
            .ToListAsync(ct);

        if (status.HasValue)
        {
            // Status is stored as the enum member name, so InProgress is matched against the
            // string "InProgress".
            var statusStr = status.Value.ToString();
            requests = requests.Where(x => x.Status == statusStr);
        }

        return requests
            .OrderByDescending(x => x.ReceivedOn)
            .Select(DataSubjectRequestDocumentMapper.ToDomain)
            .ToList();
    }

    public async Task<IReadOnlyList<DataSubjectRequest>> GetByCustomerAsync(
        CustomerId customerId, CancellationToken ct = default)
    {
        // The customer id is compared in its string form, the form the document holds in
        // CustomerId.
        var customerIdStr = customerId.Value.ToString();

        var requests = await Ctx.DataSubjectRequests.AsQueryable()
            .Where(x => x.CustomerId == customerIdStr)
            .ToListAsync(ct);

        return requests
            .OrderByDescending(x => x.ReceivedOn)
            .Select(DataSubjectRequestDocumentMapper.ToDomain)
            .ToList();
    }

    public async Task<IReadOnlyList<DataSubjectRequest>> GetOverdueAsync(
        DateOnly asOf, CancellationToken ct = default)
    {
        // The cut-off is midnight at the start of asOf, and only deadlines strictly before it
        // count. For asOf on the 10th, a deadline of the 9th at 23:59 is overdue, while one of the
        // 10th at 00:00 is not.
        var asOfDate = asOf.ToDateTime(TimeOnly.MinValue);
        var receivedStr = DataSubjectRequestStatus.Received.ToString();
        var inProgressStr = DataSubjectRequestStatus.InProgress.ToString();

        var requests = await Ctx.DataSubjectRequests.AsQueryable()
            .ToListAsync(ct);

        // Only Received and InProgress requests can be overdue. They are ordered by oldest
        // deadline first, unlike the other lists, which put the most recently received first.
        return requests
            .Where(x => (x.Status == receivedStr || x.Status == inProgressStr)
                     && x.ResponseDeadline < asOfDate)
            .OrderBy(x => x.ResponseDeadline)
            .Select(DataSubjectRequestDocumentMapper.ToDomain)
            .ToList();
    }
}
