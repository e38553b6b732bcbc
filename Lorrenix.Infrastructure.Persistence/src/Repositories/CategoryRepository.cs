/*
 * Reads and writes catalog categories in the database of whichever company is currently selected,
 * converting between stored documents and domain categories through CategoryDocumentMapper.
 */
using BLite.Core.Query;

using Lorrenix.Domain.Catalog;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class CategoryRepository : ICategoryRepository
{
    private readonly ICompanyContextManager _manager;

    public CategoryRepository(ICompanyContextManager manager) => _manager = manager;

    /// <summary>
    /// This is re-read on every access, so each call works against the company selected at that
    /// moment. With no company selected, every method throws InvalidOperationException before
    /// touching storage.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<List<Category>> GetAllActiveAsync(CancellationToken cancellationToken = default)
    {
        // Archived categories are filtered out, then results are ordered by SortOrder with Name
        // breaking ties, so two categories sharing SortOrder 1 come out alphabetically.
        var list = await Ctx.Categories.AsQueryable()
            .Where(c => !c.IsArchived)
            .OrderBy(c => c.SortOrder)
            .ThenBy(c => c.Name)
            .ToListAsync(cancellationToken);
        return list.Select(CategoryDocumentMapper.ToDomain).ToList();
    }

    public async Task<Category?> FindByIdAsync(CategoryId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Categories.FindByIdAsync(id, cancellationToken);
        return doc is null ? null : CategoryDocumentMapper.ToDomain(doc);
    }

    public async Task AddAsync(Category category, CancellationToken cancellationToken = default)
    {
        var doc = CategoryDocumentMapper.ToDocument(category);
        await Ctx.Categories.InsertAsync(doc, cancellationToken);
    }

    /// <summary>
    /// Maps the whole category and hands it to the store without first checking that it exists,
    /// unlike the ErrorOr-based repositories.
    /// </summary>
    public async Task UpdateAsync(Category category, CancellationToken cancellationToken = default)
    {
        var doc = CategoryDocumentMapper.ToDocument(category);
        await Ctx.Categories.UpdateAsync(doc, cancellationToken);
    }
}
