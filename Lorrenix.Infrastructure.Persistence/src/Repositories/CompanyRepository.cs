/*
 * Manages company records in the master database, mapping between stored documents and domain
 * companies through CompanyDocumentMapper and reporting results through ErrorOr. GetAsync resolves
 * the active company by reading the selection that CompanyPreferenceRepository keeps in the same
 * master context. SaveAsync inserts or updates depending on whether the id already exists.
 * AddAsync inserts unconditionally, while UpdateAsync and DeleteAsync refuse unknown ids with a
 * NotFound error.
 */
using BLite.Core.Query;

using ErrorOr;

using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class CompanyRepository(LorrenixMasterDbContext context) : ICompanyRepository
{
    public async Task<ErrorOr<Company?>> GetAsync(CancellationToken ct = default)
    {
        // The selected company (the one the company databases are switched to) comes first; without
        // a selection the first company is taken, and with no companies the result is a successful
        // null, not an error.
        var selectedId = await new CompanyPreferenceRepository(context).GetSelectedCompanyIdAsync(ct);
        var doc = selectedId is null ? null : await context.Companies.FindByIdAsync(selectedId, ct);
        // A selected id whose company no longer exists also ends up here, so a stale selection
        // falls back to the first stored company; all companies are loaded just to take that one.
        doc ??= (await context.Companies.AsQueryable().ToListAsync(ct)).FirstOrDefault();

        if (doc is null)
            return (Company?)null;

        return CompanyDocumentMapper.ToDomain(doc);
    }

    /// <summary>
    /// Acts as an upsert keyed by company id; the result is Updated even when the company was
    /// inserted.
    /// </summary>
    public async Task<ErrorOr<Updated>> SaveAsync(Company company, CancellationToken ct = default)
    {
        var existing = await context.Companies.FindByIdAsync(company.Id, ct);
        var doc = CompanyDocumentMapper.ToDocument(company);

        if (existing is null)
        {
            await context.Companies.InsertAsync(doc, ct);
        }
        else
        {
            await context.Companies.UpdateAsync(doc, ct);
        }

        return Result.Updated;
    }

    public async Task<ErrorOr<Company>> GetByIdAsync(
        CompanyId id,
        CancellationToken cancellationToken = default)
    {
        var doc = await context.Companies.FindByIdAsync(id, cancellationToken);
        if (doc is null)
            return Error.NotFound("Company.NotFound", "Azienda non trovata.");

        return CompanyDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<Company>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        var docs = await context.Companies.AsQueryable()
            .ToListAsync(cancellationToken);
        var list = new List<Company>();
        foreach (var doc in docs)
        {
            var r = CompanyDocumentMapper.ToDomain(doc);
            // Stops at the first document that fails to map and returns only that error, dropping
            // any companies already mapped.
            if (r.IsError) return r.Errors.First();
            list.Add(r.Value);
        }

        return list;
    }

    public async Task<bool> ExistsAsync(CompanyId id, CancellationToken cancellationToken = default)
    {
        var doc = await context.Companies.FindByIdAsync(id, cancellationToken);
        return doc is not null;
    }

    public async Task<ErrorOr<Company>> AddAsync(Company entity, CancellationToken cancellationToken = default)
    {
        var doc = CompanyDocumentMapper.ToDocument(entity);
        await context.Companies.InsertAsync(doc, cancellationToken);
        // Returns the instance it was given, with no existence check before insertion.
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(Company entity, CancellationToken cancellationToken = default)
    {
        var existing = await context.Companies.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound("Company.NotFound", "Azienda non trovata.");

        var doc = CompanyDocumentMapper.ToDocument(entity);
        await context.Companies.UpdateAsync(doc, cancellationToken);
        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(CompanyId id, CancellationToken cancellationToken = default)
    {
        // Existence is checked through ExistsAsync so that an unknown id becomes NotFound rather
        // than a store delete, at the cost of a second lookup.
        if (!await ExistsAsync(id, cancellationToken))
            return Error.NotFound("Company.NotFound", "Azienda non trovata.");

        await context.Companies.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }
}
