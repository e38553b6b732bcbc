/*
 * Keeps the selected company's accountant email as a single document with a fixed id in that
 * company's database context. Reads return the stored email. Saves replace the whole document,
 * inserting it on the first save and updating it afterwards.
 */
using Lorrenix.Application.Commercialista;
using Lorrenix.Infrastructure.Persistence.Commercialista;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Commercialista;

/// <summary>
/// Impostazioni del commercialista con scope per azienda (singleton per azienda).
/// </summary>
internal sealed class AccountantSettingsStore : IAccountantSettingsStore
{
    private const string SingletonId = "accountant-settings";
    private readonly ICompanyContextManager _manager;
    /// <summary>
    /// Evaluated per call, so after a company switch later reads and writes go to the new company;
    /// it throws when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public AccountantSettingsStore(ICompanyContextManager manager) => _manager = manager;

    public async Task<AccountantSettingsDto> GetOrCreateAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.AccountantSettings.FindByIdAsync(SingletonId, cancellationToken);
        // When no document exists the DTO carries a null email; this method only reads and stores
        // nothing.
        return new AccountantSettingsDto(doc?.Email);
    }

    public async Task SaveAsync(AccountantSettingsDto settings, CancellationToken cancellationToken = default)
    {
        var doc = new AccountantSettingsDocument { Id = SingletonId, Email = settings.Email };
        var existing = await Ctx.AccountantSettings.FindByIdAsync(SingletonId, cancellationToken);
        if (existing is null)
            await Ctx.AccountantSettings.InsertAsync(doc, cancellationToken);
        else
            await Ctx.AccountantSettings.UpdateAsync(doc, cancellationToken);
    }
}
