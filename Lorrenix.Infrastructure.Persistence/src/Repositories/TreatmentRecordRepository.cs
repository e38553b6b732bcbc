/*
 * Manages privacy treatment records in the currently selected company's database, converting
 * documents through TreatmentRecordDocumentMapper and reporting outcomes with ErrorOr. Lookups,
 * updates and deletes return NotFound for an unknown id. Deletion is refused with Conflict for
 * records flagged as system defined. ExistsAsync and ExistsByNameAsync answer yes-or-no questions,
 * the latter by loading every record.
 */
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core.Query;
using ErrorOr;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Repository per i documenti dei trattamenti privacy, operante sul database della company corrente.
/// </summary>
internal sealed class TreatmentRecordRepository : ITreatmentRecordRepository
{
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// This throws InvalidOperationException on any access made while no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public TreatmentRecordRepository(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<ErrorOr<TreatmentRecord>> GetByIdAsync(TreatmentRecordId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.TreatmentRecords.FindByIdAsync(id, cancellationToken);
        return doc is null
            ? Error.NotFound("TreatmentRecord.NotFound", $"Trattamento '{id.Value}' non trovato.")
            : TreatmentRecordDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<TreatmentRecord>>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        var docs = await Ctx.TreatmentRecords.AsQueryable().ToListAsync(cancellationToken);
        return docs.Select(TreatmentRecordDocumentMapper.ToDomain).ToList();
    }

    public async Task<bool> ExistsAsync(TreatmentRecordId id, CancellationToken cancellationToken = default)
    {
        // This goes through GetByIdAsync, so the record is read and mapped just to learn whether
        // it exists.
        var result = await GetByIdAsync(id, cancellationToken);
        return !result.IsError;
    }

    public async Task<ErrorOr<TreatmentRecord>> AddAsync(TreatmentRecord entity, CancellationToken cancellationToken = default)
    {
        var doc = TreatmentRecordDocumentMapper.ToDocument(entity);
        await Ctx.TreatmentRecords.InsertAsync(doc, cancellationToken);
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(TreatmentRecord entity, CancellationToken cancellationToken = default)
    {
        // This lookup only guards against updating a missing record. Unlike deletion, nothing from
        // the stored document, such as its system flag, is checked or carried over.
        var existing = await Ctx.TreatmentRecords.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound("TreatmentRecord.NotFound", $"Trattamento '{entity.Id.Value}' non trovato.");

        var doc = TreatmentRecordDocumentMapper.ToDocument(entity);
        await Ctx.TreatmentRecords.UpdateAsync(doc, cancellationToken);
        return Result.Updated;
    }

    /// <summary>
    /// Elimina un trattamento non di sistema.
    /// </summary>
    public async Task<ErrorOr<Deleted>> DeleteAsync(TreatmentRecordId id, CancellationToken cancellationToken = default)
    {
        // NotFound is checked before the system flag, so an unknown id never reports Conflict.
        var existing = await Ctx.TreatmentRecords.FindByIdAsync(id, cancellationToken);
        if (existing is null)
            return Error.NotFound("TreatmentRecord.NotFound", $"Trattamento '{id.Value}' non trovato.");

        if (existing.IsSystemDefined)
            return Error.Conflict("TreatmentRecord.SystemDefined", "I trattamenti di sistema non possono essere eliminati.");

        await Ctx.TreatmentRecords.DeleteAsync(id, cancellationToken);
        return Result.Deleted;
    }

    public async Task<bool> ExistsByNameAsync(string name, CancellationToken ct = default)
    {
        var all = await Ctx.TreatmentRecords.AsQueryable().ToListAsync(ct);
        // All records are compared in memory with an ordinal, case-insensitive match, so
        // "Marketing" matches "MARKETING". Surrounding spaces are not trimmed, and a null name
        // matches records whose Name is null.
        return all.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
