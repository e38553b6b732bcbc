using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Persistence.Context;

namespace Lorrenix.Infrastructure.Persistence.Companies;

/// <summary>
/// Gestisce il <see cref="LorrenixDbContext"/> attivo per l'azienda corrente.
/// Un'azienda = un database separato.
/// Il contesto viene sostituito atomicamente allo switch tra aziende.
/// </summary>
public interface ICompanyContextManager
{
    /// <summary>Contesto per l'azienda attualmente attiva; null se nessuna azienda è attiva.</summary>
    LorrenixDbContext Current { get; }

    /// <summary>ID dell'azienda attiva; null se nessuna azienda è attiva.</summary>
    CompanyId CurrentCompanyId { get; }

    /// <summary>Scatenato dopo ogni cambio azienda riuscito, con il nuovo CompanyId.</summary>
    event Action<CompanyId> CurrentChanged;

    /// <summary>
    /// Apre (o crea) il DB dell'azienda e lo rende corrente.
    /// Dispone il contesto precedente.
    /// </summary>
    Task SwitchToAsync(CompanyId companyId, CancellationToken ct = default);

    /// <summary>Chiude il contesto corrente senza aprirne uno nuovo (es. tutte le aziende rimosse).</summary>
    Task CloseAsync(CancellationToken ct = default);
}
