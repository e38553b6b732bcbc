using Lorrenix.Application.Companies;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Companies;

namespace Lorrenix.Infrastructure.Persistence.Companies;

/// <summary>
/// Implementazione di <see cref="ICompanySwitchService"/>: cambia il DbContext
/// (azione infrastrutturale) e invalida la cache dei moduli (concern applicativo)
/// perché l'attivazione moduli è per-tenant. La pagina chiama solo SwitchToAsync.
/// </summary>
internal sealed class CompanyContextSwitchService : ICompanySwitchService
{
    private readonly ICompanyContextManager _contextManager;
    private readonly IModuleRegistry _modules;

    public CompanyContextSwitchService(
        ICompanyContextManager contextManager,
        IModuleRegistry modules)
    {
        _contextManager = contextManager;
        _modules = modules;
    }

    public async Task SwitchToAsync(CompanyId companyId, CancellationToken ct = default)
    {
        // The context switch comes first so that, once the cache is cleared, module activation is
        // reloaded from the new company's database.
        await _contextManager.SwitchToAsync(companyId, ct);
        // Skipped if the switch throws, leaving the previous company's cached modules in place.
        _modules.Invalidate();
    }
}
