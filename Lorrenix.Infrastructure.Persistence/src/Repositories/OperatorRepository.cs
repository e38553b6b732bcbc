/*
 * Reads and writes Operator records in the database context of the currently selected company,
 * converting stored documents to domain objects through OperatorDocumentMapper. Single-record
 * reads, updates and deletes report a missing operator as an Operator.NotFound error instead of
 * throwing. Update and delete look the record up first and write only if it exists, so each costs
 * a lookup plus a write. The list methods load matching documents and map them in memory;
 * ExistsAdminAsync is a plain id lookup on OperatorId.Admin.
 */
using ErrorOr;
using Lorrenix.Domain.Operators;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class OperatorRepository(ICompanyContextManager manager) : IOperatorRepository
{
    /// <summary>
    /// Resolved again on every access, so each call works on whichever company is current at that
    /// moment. With no company selected, every method throws InvalidOperationException rather than
    /// returning an ErrorOr error.
    /// </summary>
    private Context.LorrenixDbContext Ctx => manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<ErrorOr<Operator>> GetByIdAsync(
        OperatorId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Operators.FindByIdAsync(id, cancellationToken);

        // A null lookup means no document has this id, so it becomes a NotFound error; otherwise
        // the mapped operator is returned as the success value.
        return doc is null
            ? Error.NotFound("Operator.NotFound", $"Operatore con id '{id.Value}' non trovato.")
            : OperatorDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<Operator>>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        // Loads every operator of the current company, archived ones included. No documents yields
        // an empty list, not an error.
        var docs = await Ctx.Operators.AsQueryable().ToListAsync(cancellationToken);

        return ErrorOrFactory.From<IReadOnlyList<Operator>>(
            docs.Select(OperatorDocumentMapper.ToDomain).ToList());
    }

    /// <summary>
    /// Only tests whether the lookup finds a document; nothing is mapped.
    /// </summary>
    public async Task<bool> ExistsAsync(
        OperatorId id, CancellationToken cancellationToken = default) =>
        await Ctx.Operators.FindByIdAsync(id, cancellationToken) is not null;

    public async Task<ErrorOr<Operator>> AddAsync(
        Operator entity, CancellationToken cancellationToken = default)
    {
        var doc = OperatorDocumentMapper.ToDocument(entity);
        // No existence check is made before inserting, so a clash on an id already present is left
        // to InsertAsync.
        await Ctx.Operators.InsertAsync(doc, cancellationToken);

        // Returns the caller's own instance, not a re-read of the stored document.
        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(
        Operator entity, CancellationToken cancellationToken = default)
    {
        // The lookup only guards against updating a missing operator. The found document is
        // discarded, and a new one built from the entity replaces it.
        var existing = await Ctx.Operators.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound(
                "Operator.NotFound",
                $"Operatore con id '{entity.Id.Value}' non trovato.");

        var doc = OperatorDocumentMapper.ToDocument(entity);
        await Ctx.Operators.UpdateAsync(doc, cancellationToken);

        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(
        OperatorId id, CancellationToken cancellationToken = default)
    {
        // Reuses ExistsAsync so that a missing id yields NotFound before any delete is attempted.
        var exists = await ExistsAsync(id, cancellationToken);
        if (!exists)
            return Error.NotFound(
                "Operator.NotFound",
                $"Operatore con id '{id.Value}' non trovato.");

        await Ctx.Operators.DeleteAsync(id, cancellationToken);

        return Result.Deleted;
    }

    public async Task<ErrorOr<IReadOnlyList<Operator>>> GetAllActiveAsync(
        CancellationToken cancellationToken = default)
    {
        // Active means not archived: Archive/Restore set IsArchived (InactivatedAt is never written).
        var docs = await Ctx.Operators.AsQueryable()
            .Where(o => !o.IsArchived)
            .ToListAsync(cancellationToken);

        return ErrorOrFactory.From<IReadOnlyList<Operator>>(
            docs.Select(OperatorDocumentMapper.ToDomain).ToList());
    }

    /// <summary>
    /// Verifica se l'operatore admin esiste nel context corrente.
    /// </summary>
    public async Task<bool> ExistsAdminAsync(CancellationToken cancellationToken = default) =>
        await Ctx.Operators.FindByIdAsync(OperatorId.Admin, cancellationToken) is not null;
}
