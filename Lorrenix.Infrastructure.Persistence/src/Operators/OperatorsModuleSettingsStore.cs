/*
 * Reads and writes the single settings document of the Operators module in the current company
 * database, which holds only the inactivity timeout. GetAsync reports no timeout when the document
 * is absent. SaveAsync inserts the document on first save and updates it afterwards.
 */
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Operators;

internal sealed class OperatorsModuleSettingsStore : IOperatorsModuleSettingsStore
{
    /// <summary>
    /// Fixed id, so each company database has at most one such document.
    /// </summary>
    private const string SingletonId = "operators-settings";
    private readonly ICompanyContextManager _manager;

    /// <summary>
    /// Resolved per call. Throws InvalidOperationException when no company is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public OperatorsModuleSettingsStore(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    public async Task<OperatorsModuleSettingsDto> GetAsync(CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.OperatorsModuleSettings.FindByIdAsync(SingletonId, cancellationToken);
        if (doc is null)
        {
            // A missing document and a stored null both yield a null timeout.
            return new OperatorsModuleSettingsDto(null);
        }

        return new OperatorsModuleSettingsDto(
            doc.InactivityTimeoutSeconds.HasValue
                ? TimeSpan.FromSeconds(doc.InactivityTimeoutSeconds.Value)
                : null);
    }

    public async Task SaveAsync(OperatorsModuleSettingsDto settings, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.OperatorsModuleSettings.FindByIdAsync(SingletonId, cancellationToken);

        // The timeout is stored as whole seconds. The cast truncates, so 90.7 seconds is saved as
        // 90 and read back as 00:01:30.
        var doc = new OperatorsModuleSettingsDocument
        {
            Id = SingletonId,
            InactivityTimeoutSeconds = settings.InactivityTimeout.HasValue
                ? (long?)settings.InactivityTimeout.Value.TotalSeconds
                : null,
        };

        if (existing is null)
        {
            await Ctx.OperatorsModuleSettings.InsertAsync(doc, cancellationToken);
        }
        else
        {
            await Ctx.OperatorsModuleSettings.UpdateAsync(doc, cancellationToken);
        }
    }
}
