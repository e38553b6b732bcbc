/*
 * Keeps the set of enabled application modules for the currently selected company database, plus
 * an optional licence filter, and validates every change against the static module catalog. The
 * enabled set is cached in memory and loaded lazily by EnsureLoaded from one settings document,
 * then written back whole by PersistAsync whenever SetEnabledAsync or SetLicensedModules actually
 * changes it. Enabling requires the module to be licensed and all its RequiredModules to be
 * already enabled. Disabling also turns off, transitively, every module that requires it.
 * ModuleStateChanged fires once per changed module, after persistence. Invalidate drops the cache
 * so the next read reloads from whichever database is current.
 */
using ErrorOr;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Modules;

/// <summary>
/// <b>Fonte unica</b> del catalogo moduli e dello stato di attivazione.
/// </summary>
public sealed class ModuleRegistry : IModuleRegistry
{
    /// <summary>
    /// Id of the single document holding the enabled module names in each company database.
    /// </summary>
    private const string SingletonId = "singleton";
    private readonly ICompanyContextManager _manager;
    /// <summary>
    /// In-memory cache of enabled modules. It is valid only while _loaded is true, and is cleared
    /// by Invalidate and before each reload.
    /// </summary>
    private readonly HashSet<LorrenixModule> _enabled = [];
    /// <summary>
    /// Null means no licence has been applied yet, and IsLicensed then treats every module as
    /// licensed.
    /// </summary>
    private HashSet<LorrenixModule>? _licensed;
    /// <summary>
    /// Set only after a successful read from a database, so calls made while no company is open
    /// keep retrying the load.
    /// </summary>
    private bool _loaded;

    /// <summary>
    /// Resolved on every access, so reads and writes go to whichever company database is current at
    /// that moment. Throws InvalidOperationException when none is selected.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    /// <summary>
    /// Raised with the module whose enabled state changed. When it comes from SetLicensedModules,
    /// it is raised on a thread-pool thread.
    /// </summary>
    public event Action<LorrenixModule>? ModuleStateChanged;

    /// <summary>
    /// Catalogo canonico. Ordine = ordine di visualizzazione in UI.
    /// </summary>
    private static readonly IReadOnlyList<ModuleDescriptor> Catalog = new[]
    {
        new ModuleDescriptor(
            LorrenixModule.HelpCenter,
            "Centro assistenza",
            "Guida interattiva che risponde alle tue domande sull'utilizzo del programma."),

        new ModuleDescriptor(
            LorrenixModule.AiAgent,
            "Assistente intelligente",
            "Un assistente virtuale che capisce le tue domande in linguaggio naturale e ti fornisce risposte pertinenti."),

        new ModuleDescriptor(
            LorrenixModule.AiAgentActions,
            "Azioni dell'assistente",
            "Permette all'assistente di creare e modificare fatture per tuo conto, seguendo le tue istruzioni.",
            RequiredModules: new[] { LorrenixModule.AiAgent }),

        new ModuleDescriptor(
            LorrenixModule.InvoiceSemanticSearch,
            "Ricerca intelligente nelle fatture",
            "Trova fatture descrivendo quello che cerchi a parole tue, senza dover ricordare codici o date esatte.",
            RequiredModules: new[] { LorrenixModule.AiAgent }),

        new ModuleDescriptor(
            LorrenixModule.ProductCatalog,
            "Catalogo prodotti",
            "Gestione di categorie e prodotti con selezione rapida durante la compilazione delle fatture."),

        new ModuleDescriptor(
            LorrenixModule.PassiveInvoiceCycle,
            "Ciclo Passivo",
            "Gestione fatture di acquisto: importazione, consultazione, creazione e KPI di costo."),

        new ModuleDescriptor(
            LorrenixModule.Operators,
            "Collaboratori",
            "Accesso multi-utente con PIN, login obbligatorio, timeout inattività automatico."),

        new ModuleDescriptor(
            LorrenixModule.DataPrivacy,
            "Privacy & GDPR",
            "Registro audit accessi ai dati personali, gestione richieste degli interessati (Art. 15–21), registro dei trattamenti Art. 30, pseudonymization e raccolta del consenso esplicito (Art. 7) per clienti persone fisiche.",
            RequiredModules: new[] { LorrenixModule.Operators }),

        new ModuleDescriptor(
            LorrenixModule.Appointments,
            "Appuntamenti",
            "Pianificazione e gestione degli appuntamenti con planner settimanale e risorse prenotabili. Integrazione opzionale con catalogo prodotti (derivazione durata), operatori (ServiceProvider) e modulo Privacy (raccolta consenso GDPR al check-in)."),
        new ModuleDescriptor(
            LorrenixModule.PatientFiles,
            "Cartelle Cliniche",
            "Cartella Clinica Paziente per Osteopata, Fisioterapista, Medico, Psicologo, Nutrizionista. Tratta categorie particolari di dati (salute, Art. 9 GDPR): richiede l'attivazione di Privacy & GDPR e del modulo Operatori.",
            RequiredModules: new[] { LorrenixModule.DataPrivacy, LorrenixModule.Operators }),

        new ModuleDescriptor(
            LorrenixModule.RemoteAccess,
            "Accesso Remoto",
            "Consente a client pre-registrati di accedere ai servizi di questa installazione Lorrenix da fuori rete locale, senza configurazione manuale del router e senza transito di dati applicativi su cloud.",
            RequiredModules: new[] { LorrenixModule.Operators }),

        new ModuleDescriptor(
            LorrenixModule.TesseraSanitaria,
            "Tessera Sanitaria",
            "Trasmissione telematica delle spese sanitarie al Sistema Tessera Sanitaria (730 precompilata). Invio asincrono MTOM, verifica esito elaborazione e recupero dettaglio errori."),
        new ModuleDescriptor(
            LorrenixModule.GoogleCalendarSync,
            "Sincronizzazione Google Calendar",
            "Sincronizza automaticamente gli appuntamenti di Lorrenix con il tuo Google Calendar personale. Usa le tue credenziali OAuth (BYOC): nessun dato passa per i server di Lorrenix. Richiede l'attivazione del modulo Appuntamenti.",
            RequiredModules: new[] { LorrenixModule.Appointments },
            LicensedWith: LorrenixModule.Appointments),
    };

    public ModuleRegistry(ICompanyContextManager manager)
    {
        _manager = manager;
    }

    /// <summary>
    /// Returns false while no company database is open, because EnsureLoaded leaves the cache empty
    /// in that case.
    /// </summary>
    public bool IsEnabled(LorrenixModule module)
    {
        EnsureLoaded();
        return _enabled.Contains(module);
    }

    /// <summary>
    /// Does not touch the enabled cache, so it works without a selected company.
    /// </summary>
    public bool IsLicensed(LorrenixModule module)
    {
        if (_licensed is null) return true;
        if (_licensed.Contains(module)) return true;
        // A module can be covered by its catalog LicensedWith parent. For example, with only
        // Appointments in the licence, GoogleCalendarSync is still reported as licensed.
        var desc = Catalog.FirstOrDefault(d => d.Module == module);
        if (desc is not null && desc.LicensedWith is { } parent)
            return _licensed.Contains(parent);
        return false;
    }

    /// <summary>
    /// Does not call EnsureLoaded, so if the enabled set has not been loaded yet nothing is
    /// force-disabled here. The removal check uses the raw licence set rather than IsLicensed, so a
    /// module covered only through LicensedWith is removed as well.
    /// </summary>
    public void SetLicensedModules(IReadOnlyCollection<string> allowedModuleNames)
    {
        // The license set is replaced, not merged. Names that do not parse as a LorrenixModule are
        // silently skipped.
        _licensed = [];
        foreach (var name in allowedModuleNames)
        {
            if (Enum.TryParse<LorrenixModule>(name, out var module))
                _licensed.Add(module);
        }

        // Disabilita a forza moduli non inclusi nel piano.
        var toDisable = _enabled.Where(m => !_licensed.Contains(m)).ToList();
        if (toDisable.Count > 0)
        {
            foreach (var m in toDisable)
                _enabled.Remove(m);

            // The cache is updated synchronously, but persistence and the events run in the
            // background without being awaited, so this method returns before the database is
            // written.
            _ = Task.Run(async () =>
            {
                await PersistAsync().ConfigureAwait(false);
                foreach (var m in toDisable)
                    ModuleStateChanged?.Invoke(m);
            });
        }
    }

    /// <summary>
    /// Lists modules in catalog order, pairing each with its cached enabled flag and its licence
    /// status.
    /// </summary>
    public IReadOnlyList<ModuleState> GetAll()
    {
        EnsureLoaded();
        return Catalog
            .Select(d => new ModuleState(d, _enabled.Contains(d.Module), IsLicensed(d.Module)))
            .ToList()
            .AsReadOnly();
    }

    /// <summary>
    /// Returns Forbidden for an unlicensed module and Validation for unmet dependencies. Otherwise
    /// it returns Success even when nothing changed, in which case nothing is persisted and no
    /// event is raised. Disabling skips the licence check.
    /// </summary>
    public async Task<ErrorOr<Success>> SetEnabledAsync(LorrenixModule module, bool enabled)
    {
        EnsureLoaded();
        var changed = new List<LorrenixModule>();

        if (enabled)
        {
            if (!IsLicensed(module))
            {
                return Error.Forbidden(
                    "Module.NotLicensed",
                    $"Il modulo '{module}' non è incluso nella licenza corrente.");
            }

            // The module must exist in Catalog; otherwise First throws InvalidOperationException.
            var descriptor = Catalog.First(d => d.Module == module);
            // Dependencies must already be enabled, and they are not enabled automatically. For
            // example, enabling PatientFiles with only Operators enabled gives missing =
            // [DataPrivacy].
            var missing = descriptor.RequiredModules.Where(dep => !_enabled.Contains(dep)).ToList();
            if (missing.Count > 0)
            {
                return Error.Validation(
                    "Module.MissingDependencies",
                    BuildDependencyMessage(module, missing, Catalog));
            }

            // Add returns false for an already enabled module, which keeps it out of changed and
            // avoids a useless write.
            if (_enabled.Add(module))
                changed.Add(module);
        }
        else
        {
            // Disabilitando un modulo, cascading: prima trova tutti i dependent.
            var toDisable = FindDependents(module);
            // Example: disabling Operators gives dependents [DataPrivacy, PatientFiles,
            // RemoteAccess], so the list becomes [Operators, DataPrivacy, PatientFiles,
            // RemoteAccess].
            toDisable.Insert(0, module);

            foreach (var m in toDisable)
            {
                // Only modules that were actually enabled are recorded, so events fire just for
                // real state changes.
                if (_enabled.Remove(m))
                    changed.Add(m);
            }
        }

        if (changed.Count > 0)
        {
            // Events are raised only after the write completes, so handlers that re-read the
            // registry see a state that is already persisted.
            await PersistAsync();
            foreach (var m in changed)
                ModuleStateChanged?.Invoke(m);
        }

        return Result.Success;
    }

    /// <summary>
    /// The next IsEnabled, GetAll or SetEnabledAsync call reloads from the current database. The
    /// licence set is kept.
    /// </summary>
    public void Invalidate()
    {
        _enabled.Clear();
        _loaded = false;
    }

    /// <summary>
    /// The target module appears by enum name, and each missing one by its catalog DisplayName,
    /// falling back to the enum name.
    /// </summary>
    private static string BuildDependencyMessage(
        LorrenixModule module,
        List<LorrenixModule> missing,
        IReadOnlyList<ModuleDescriptor> catalog)
    {
        var names = missing.Select(m =>
            catalog.FirstOrDefault(d => d.Module == m)?.DisplayName ?? m.ToString());
        return $"Per attivare '{module}' è necessario attivare prima: {string.Join(", ", names)}.";
    }

    /// <summary>
    /// Breadth-first walk over RequiredModules that finds every module depending on the given one,
    /// directly or through a chain, in discovery order.
    /// </summary>
    private List<LorrenixModule> FindDependents(LorrenixModule module)
    {
        var dependents = new List<LorrenixModule>();
        var queue = new Queue<LorrenixModule>();
        queue.Enqueue(module);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            foreach (var desc in Catalog)
            {
                // The Contains check stops a module from being queued twice when it requires
                // several modules on the chain, such as PatientFiles requiring both Operators and
                // DataPrivacy.
                if (desc.RequiredModules.Contains(current) && !dependents.Contains(desc.Module))
                {
                    dependents.Add(desc.Module);
                    queue.Enqueue(desc.Module);
                }
            }
        }

        return dependents;
    }

    /// <summary>
    /// Reading settings blocks the caller until the database lookup finishes.
    /// </summary>
    private void EnsureLoaded()
    {
        if (_loaded) return;

        // Se nessun DB è aperto (es. prima del login), il registry non può caricare nulla.
        // Lascia _loaded = false così riprova alla prossima chiamata.
        if (_manager.Current is null)
            return;

        _enabled.Clear();

        // Running the lookup on the thread pool lets its continuations proceed without the calling
        // thread's synchronization context, which stays blocked in GetResult.
        var doc = Task.Run(async () =>
            await Ctx.ModuleSettings.FindByIdAsync(SingletonId).ConfigureAwait(false)).GetAwaiter().GetResult();

        if (doc is not null)
        {
            foreach (var name in doc.EnabledModules)
            {
                // Stored names that no longer parse as a LorrenixModule are dropped silently.
                if (Enum.TryParse<LorrenixModule>(name, out var module))
                    _enabled.Add(module);
            }
        }
        else
        {
            // Bootstrap di default: solo Ciclo Passivo attivo dopo il primo login
            // del database neonato.
            _enabled.Add(LorrenixModule.PassiveInvoiceCycle);
        }

        _loaded = true;
    }

    /// <summary>
    /// Writes the full enabled set, replacing whatever list the document held, and throws through
    /// Ctx if no company is selected.
    /// </summary>
    private async Task PersistAsync()
    {
        var doc = new ModuleSettingsDocument
        {
            Id = SingletonId,
            EnabledModules = _enabled.Select(m => m.ToString()).ToList(),
        };

        // Looks the document up first so the first save inserts it and later saves update it.
        var existing = await Ctx.ModuleSettings.FindByIdAsync(SingletonId);
        if (existing is null)
        {
            await Ctx.ModuleSettings.InsertAsync(doc);
        }
        else
        {
            await Ctx.ModuleSettings.UpdateAsync(doc);
        }
    }
}
