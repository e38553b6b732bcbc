/*
 * Holds one database context for the selected company and swaps it under a single-slot semaphore,
 * so switches and closes run one at a time. Subscribers are notified after each switch with the
 * new id, and after a close with null.
 */
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Persistence.Context;

namespace Lorrenix.Infrastructure.Persistence.Companies;

/// <summary>
/// Gestisce il DbContext attivo per l'azienda corrente.
/// Ogni switch apre un nuovo contesto per l'azienda selezionata,
/// distruggendo quello precedente in modo thread-safe.
/// </summary>
internal sealed class CompanyContextManager : ICompanyContextManager, IDisposable
{
    private readonly Func<CompanyId, LorrenixDbContext> _factory;
    private LorrenixDbContext? _current;
    private CompanyId? _currentId;
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    /// <summary>
    /// Null before the first switch and after CloseAsync, despite the non-nullable type.
    /// </summary>
    public LorrenixDbContext Current => _current!;

    public CompanyId CurrentCompanyId => _currentId!;

    public event Action<CompanyId>? CurrentChanged;

    public CompanyContextManager(Func<CompanyId, LorrenixDbContext> factory)
    {
        _factory = factory;
    }

    public async Task SwitchToAsync(CompanyId companyId, CancellationToken ct = default)
    {
        await _semaphore.WaitAsync(ct);
        try
        {
            var old = _current;
            // The new context is created before the old one is disposed; if the factory throws,
            // the previous context and id stay current.
            _current = _factory(companyId);
            _currentId = companyId;
            old?.Dispose();
            // Handlers run while the semaphore is held, so another switch or close waits until
            // they return.
            CurrentChanged?.Invoke(companyId);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task CloseAsync(CancellationToken ct = default)
    {
        await _semaphore.WaitAsync(ct);
        try
        {
            _current?.Dispose();
            _current = null;
            _currentId = null;
            CurrentChanged?.Invoke(null!);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public void Dispose()
    {
        _current?.Dispose();
        _semaphore.Dispose();
    }
}
