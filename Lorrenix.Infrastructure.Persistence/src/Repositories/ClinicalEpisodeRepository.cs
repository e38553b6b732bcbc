/*
 * Stores clinical episodes in the currently selected company's database and reports missing
 * records as ErrorOr NotFound errors instead of throwing. Reads map documents through
 * ClinicalEpisodeDocumentMapper, and writes map the domain entity back to a document. UpdateAsync
 * and DeleteAsync look the document up first, so a missing id becomes an error result rather than
 * a store call. ListByProfileAsync narrows by profile in the query and by status in memory.
 */
using BLite.Core.Query;

using ErrorOr;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class ClinicalEpisodeRepository : IClinicalEpisodeRepository
{
    private readonly ICompanyContextManager _manager;

    public ClinicalEpisodeRepository(ICompanyContextManager manager) => _manager = manager;

    /// <summary>
    /// This is evaluated on each access, so the company context is resolved per call; it throws
    /// when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<ErrorOr<ClinicalEpisode>> GetByIdAsync(
        ClinicalEpisodeId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.ClinicalEpisodes.FindByIdAsync(id, cancellationToken);
        return doc is null
            ? Error.NotFound("ClinicalEpisode.NotFound", $"Episodio '{id}' non trovato.")
            : ClinicalEpisodeDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<ClinicalEpisode>>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        var docs = await Ctx.ClinicalEpisodes.AsQueryable()
            .ToListAsync(cancellationToken);
        return docs.Select(ClinicalEpisodeDocumentMapper.ToDomain).ToList();
    }

    public async Task<bool> ExistsAsync(
        ClinicalEpisodeId id, CancellationToken cancellationToken = default)
    {
        // Goes through the full lookup and mapping, and any error result, including NotFound,
        // yields false.
        var result = await GetByIdAsync(id, cancellationToken);
        return !result.IsError;
    }

    public async Task<ErrorOr<ClinicalEpisode>> AddAsync(
        ClinicalEpisode entity, CancellationToken cancellationToken = default)
    {
        var doc = ClinicalEpisodeDocumentMapper.ToDocument(entity);
        await Ctx.ClinicalEpisodes.InsertAsync(doc, cancellationToken);
        // Returns the same instance it was given; nothing is read back from the store after
        // insertion.
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(
        ClinicalEpisode entity, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.ClinicalEpisodes.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound("ClinicalEpisode.NotFound", $"Episodio '{entity.Id}' non trovato.");

        var doc = ClinicalEpisodeDocumentMapper.ToDocument(entity);
        await Ctx.ClinicalEpisodes.UpdateAsync(doc, cancellationToken);
        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(
        ClinicalEpisodeId id, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.ClinicalEpisodes.FindByIdAsync(id, cancellationToken);
        if (existing is null)
            return Error.NotFound("ClinicalEpisode.NotFound", $"Episodio '{id}' non trovato.");

        await Ctx.ClinicalEpisodes.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    public async Task<ErrorOr<IReadOnlyList<ClinicalEpisode>>> ListByProfileAsync(
        PatientClinicalProfileId profileId,
        ClinicalEpisodeStatus? status = null,
        CancellationToken cancellationToken = default)
    {
        // The stored profile reference is a string, so the id value is converted to text before
        // the comparison in the query.
        var profileIdStr = profileId.Value.ToString();
        var docs = await Ctx.ClinicalEpisodes.AsQueryable()
            .Where(x => x.PatientClinicalProfileId == profileIdStr)
            .ToListAsync(cancellationToken);

        // The status filter runs in memory over the profile's episodes, comparing the enum's
        // integer value with the stored Status; a null status keeps every episode of the profile.
        if (status is not null)
        {
            var statusInt = (int)status.Value;
            docs = [.. docs.Where(d => d.Status == statusInt)];
        }

        // Newest episodes come first, so one opened later sorts ahead of one opened earlier.
        return docs.OrderByDescending(d => d.OpenedAt).Select(ClinicalEpisodeDocumentMapper.ToDomain).ToList();
    }
}
