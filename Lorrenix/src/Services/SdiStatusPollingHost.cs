using Microsoft.Extensions.Logging;

namespace Lorrenix.Services;

/// <summary>
/// Host in-process che esegue periodicamente la sincronizzazione dello stato
/// SDI (Sistema di Interscambio) delle fatture elettroniche tramite
/// <see cref="SdiStatusSyncService"/>.
/// </summary>
public sealed class SdiStatusPollingHost : IDisposable
{
    /// <summary>Intervallo default tra due sync consecutive.</summary>
    public static readonly TimeSpan DefaultInterval = TimeSpan.FromMinutes(10);

    /// <summary>Delay iniziale prima del primo tick.</summary>
    public static readonly TimeSpan StartupDelay = TimeSpan.FromSeconds(30);

    private readonly SdiStatusSyncService _sync;
    private readonly ILogger<SdiStatusPollingHost> _logger;
    private CancellationTokenSource? _cts;
    private Task? _loop;

    public SdiStatusPollingHost(SdiStatusSyncService sync, ILogger<SdiStatusPollingHost> logger)
    {
        _sync = sync;
        _logger = logger;
    }

    /// <summary>Avvia il loop di polling periodico. Ignorato se già in esecuzione.</summary>
    public void Start(TimeSpan? interval = null)
    {
        if (_loop is not null) return;
        // Null selects the 10-minute default; the timer's own rules apply to the given value.
        var period = interval ?? DefaultInterval;
        _cts = new CancellationTokenSource();
        // The token is captured before the loop starts; StopAsync disposes the source only after
        // the loop ends.
        _loop = Task.Run(() => RunLoopAsync(period, _cts.Token));
        _logger.LogInformation("SDI polling avviato (intervallo {Interval}).", period);
    }

    /// <summary>Ferma il loop. Attende che il task corrente termini (graceful).</summary>
    public async Task StopAsync()
    {
        // Also lets repeated Stop or Dispose calls return at once.
        if (_cts is null) return;
        try
        {
            await _cts.CancelAsync();
            if (_loop is not null)
            {
                try { await _loop; }
                catch (OperationCanceledException) { /* atteso */ }
            }
        }
        finally
        {
            _cts.Dispose();
            _cts = null;
            // Clearing _loop allows Start to run again after a stop.
            _loop = null;
            _logger.LogInformation("SDI polling fermato.");
        }
    }

    private async Task RunLoopAsync(TimeSpan period, CancellationToken ct)
    {
        try
        {
            // With defaults the first sync runs 30 s after Start, then every 10 minutes.
            await Task.Delay(StartupDelay, ct);
            using var timer = new PeriodicTimer(period);
            // One immediate tick after the startup delay; the timer would otherwise wait a full
            // period first.
            await TickAsync(ct);
            while (await timer.WaitForNextTickAsync(ct))
            {
                await TickAsync(ct);
            }
        }
        catch (OperationCanceledException)
        {
            // Atteso: arresto graceful.
        }
    }

    private async Task TickAsync(CancellationToken ct)
    {
        try
        {
            var touched = await _sync.SyncOnceAsync(ct);
            if (touched > 0)
                _logger.LogInformation("SDI polling: {Count} fatture aggiornate.", touched);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so RunLoopAsync exits instead of logging it as an error.
            throw;
        }
        catch (Exception ex)
        {
            // Mai propagare verso il PeriodicTimer: un'eccezione non gestita
            // terminerebbe il loop e non verrebbe più ritentato.
            _logger.LogError(ex, "SDI polling: errore nel ciclo, riprovo al prossimo tick.");
        }
    }

    public void Dispose()
    {
        // Blocks on the async stop; any exception is swallowed so Dispose never throws.
        try { StopAsync().GetAwaiter().GetResult(); }
        catch { /* best-effort */ }
    }
}
