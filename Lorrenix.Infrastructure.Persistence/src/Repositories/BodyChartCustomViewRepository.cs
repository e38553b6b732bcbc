/*
 * Lists, adds and deletes custom body-chart views in the currently selected company's database
 * through BodyChartCustomViewDocumentMapper. No lookup or update is provided, and every call
 * throws when no company is selected.
 */
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class BodyChartCustomViewRepository : IBodyChartCustomViewRepository
{
    private readonly ICompanyContextManager _manager;

    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public BodyChartCustomViewRepository(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<List<BodyChartCustomView>> GetAllAsync(CancellationToken cancellationToken = default)
    {
        // Returns every stored view for the current company, unfiltered and in storage order.
        var complete = await Ctx.BodyChartCustomViews.AsQueryable().ToListAsync(cancellationToken);
        return complete.Select(BodyChartCustomViewDocumentMapper.ToDomain).ToList();
    }

    public async Task AddAsync(BodyChartCustomView view, CancellationToken cancellationToken = default)
    {
        var doc = BodyChartCustomViewDocumentMapper.ToDocument(view);
        await Ctx.BodyChartCustomViews.InsertAsync(doc, cancellationToken);
    }

    public async Task DeleteAsync(BodyChartCustomViewId id, CancellationToken cancellationToken = default)
    {
        // The id's ToString() form is the storage key. There is no existence check beforehand, and
        // nothing is reported back to the caller.
        await Ctx.BodyChartCustomViews.DeleteAsync(id.ToString(), cancellationToken);
    }
}
