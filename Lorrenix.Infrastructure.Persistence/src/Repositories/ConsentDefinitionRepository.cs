/*
 * Keeps one consent definition per company database, reached through whichever company context is
 * current when each call runs. GetOrCreateAsync seeds an empty definition under the fixed
 * singleton id on first read, and UpdateAsync writes a definition under its own id, inserting it
 * when absent.
 */
using BLite.Core.Query;
using ErrorOr;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class ConsentDefinitionRepository : IConsentDefinitionRepository
{
    private readonly ICompanyContextManager _manager;
    /// <summary>
    /// Resolved on every access, so each call uses the currently selected company and throws when
    /// none is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public ConsentDefinitionRepository(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<ConsentDefinition> GetOrCreateAsync(CancellationToken ct = default)
    {
        var doc = await Ctx.ConsentDefinitions.FindByIdAsync(ConsentDefinitionId.Singleton, ct);
        if (doc is not null) return ConsentDefinitionDocumentMapper.ToDomain(doc);

        var empty  = ConsentDefinition.CreateEmpty();
        var newDoc = ConsentDefinitionDocumentMapper.ToDocument(empty);
        // Stored before returning, so later reads find this document instead of creating another.
        await Ctx.ConsentDefinitions.InsertAsync(newDoc, ct);
        return empty;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(
        ConsentDefinition definition, CancellationToken ct = default)
    {
        var doc = ConsentDefinitionDocumentMapper.ToDocument(definition);
        var existing = await Ctx.ConsentDefinitions.FindByIdAsync(definition.Id, ct);
        if (existing == null)
            await Ctx.ConsentDefinitions.InsertAsync(doc, ct);
        else
            await Ctx.ConsentDefinitions.UpdateAsync(doc, ct);
        // Returned for both the insert and the update path.
        return Result.Updated;
    }
}
