/*
 * Keeps privacy e-signature requests in the current company's database context, mapping documents
 * through PrivacySignatureRequestDocumentMapper. Writes do not check whether the request exists,
 * and UpdateAsync always reports Success once the store call returns. Reads do not return errors.
 * A missing document gives null or an empty list. A document whose mapping fails is treated the
 * same way: dropped from lists, or returned as null. The per-customer list and the full list are
 * sorted by RequestedAt, latest first; the pending list keeps store order.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.ESignature;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Repository per le <see cref="PrivacySignatureRequest"/> sul context aziendale
/// corrente. La richiesta è rappresentata da un
/// <see cref="PrivacySignatureRequestDocument"/>.
/// </summary>
internal sealed class PrivacySignatureRequestRepository(
    ICompanyContextManager manager) : IPrivacySignatureRequestRepository
{
    /// <summary>
    /// Read at every use. With no company selected, every method throws InvalidOperationException.
    /// </summary>
    private Context.LorrenixDbContext Ctx => manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<ErrorOr<PrivacySignatureRequest>> AddAsync(
        PrivacySignatureRequest request,
        CancellationToken ct = default)
    {
        var doc = PrivacySignatureRequestDocumentMapper.ToDocument(request);
        await Ctx.PrivacySignatureRequests.InsertAsync(doc, ct);

        // Returns the caller's instance, not a reloaded copy.
        return request;
    }

    public async Task<ErrorOr<Success>> UpdateAsync(
        PrivacySignatureRequest request,
        CancellationToken ct = default)
    {
        var doc = PrivacySignatureRequestDocumentMapper.ToDocument(request);
        // No lookup precedes the update, so a missing request is not reported as NotFound.
        await Ctx.PrivacySignatureRequests.UpdateAsync(doc, ct);

        return Result.Success;
    }

    public async Task<PrivacySignatureRequest?> GetByIdAsync(
        PrivacySignatureRequestId id,
        CancellationToken ct = default)
    {
        // The key passed is the text of the id's Value, not the typed id.
        var doc = await Ctx.PrivacySignatureRequests.FindByIdAsync(id.Value.ToString(), ct);

        if (doc is null)
            return null;

        ErrorOr<PrivacySignatureRequest> result =
            PrivacySignatureRequestDocumentMapper.ToDomain(doc);

        // A mapping error collapses to null, so callers cannot tell a missing request from an
        // unreadable one.
        return result.IsError ? null : result.Value;
    }

    public async Task<PrivacySignatureRequest?> GetByExternalIdAsync(
        string externalRequestId,
        CancellationToken ct = default)
    {
        var docs = await Ctx.PrivacySignatureRequests.AsQueryable()
            .Where(x => x.ExternalRequestId == externalRequestId)
            .ToListAsync(ct);

        var doc = docs.FirstOrDefault();

        if (doc is null)
            return null;

        ErrorOr<PrivacySignatureRequest> result =
            PrivacySignatureRequestDocumentMapper.ToDomain(doc);

        return result.IsError ? null : result.Value;
    }

    public async Task<IReadOnlyList<PrivacySignatureRequest>> GetByCustomerAsync(
        CustomerId customerId,
        CancellationToken ct = default)
    {
        // Stored customer ids are compared as text, so the id is converted to a string first.
        var customerIdStr = customerId.Value.ToString();

        var docs = await Ctx.PrivacySignatureRequests.AsQueryable()
            .Where(x => x.CustomerId == customerIdStr)
            .ToListAsync(ct);

        // Sized for every document, but the list may end shorter because requests that fail to map
        // are skipped.
        var results = new List<PrivacySignatureRequest>(docs.Count);

        // Sorted in memory after loading, latest RequestedAt first. A request made later in the
        // day comes before one made earlier.
        foreach (var doc in docs.OrderByDescending(d => d.RequestedAt))
        {
            ErrorOr<PrivacySignatureRequest> result =
                PrivacySignatureRequestDocumentMapper.ToDomain(doc);

            if (!result.IsError)
                results.Add(result.Value);
        }

        return results;
    }

    public async Task<IReadOnlyList<PrivacySignatureRequest>> GetPendingAsync(
        CancellationToken ct = default)
    {
        // The status is stored as the enum member's name, so the filter compares against the text
        // of Pending.
        var pendingStr = PrivacySignatureStatus.Pending.ToString();

        var docs = await Ctx.PrivacySignatureRequests.AsQueryable()
            .Where(x => x.Status == pendingStr)
            .ToListAsync(ct);

        var results = new List<PrivacySignatureRequest>(docs.Count);

        // No sort is applied here, so the order is whatever the store returned.
        foreach (var doc in docs)
        {
            ErrorOr<PrivacySignatureRequest> result =
                PrivacySignatureRequestDocumentMapper.ToDomain(doc);

            if (!result.IsError)
                results.Add(result.Value);
        }

        return results;
    }

    public async Task<IReadOnlyList<PrivacySignatureRequest>> GetAllAsync(
        CancellationToken ct = default)
    {
        // Loads every request of the company. The loop below orders them latest first and drops
        // any that fail to map.
        var docs = await Ctx.PrivacySignatureRequests.AsQueryable().ToListAsync(ct);

        var results = new List<PrivacySignatureRequest>(docs.Count);

        foreach (var doc in docs.OrderByDescending(d => d.RequestedAt))
        {
            ErrorOr<PrivacySignatureRequest> result =
                PrivacySignatureRequestDocumentMapper.ToDomain(doc);

            if (!result.IsError)
                results.Add(result.Value);
        }

        return results;
    }
}
