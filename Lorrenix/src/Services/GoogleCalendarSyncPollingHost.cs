/*
 * Retries pending Google Calendar syncs in the background: after a startup pause, and then on each
 * timer period, it fetches the pending mappings and sends one sync command per appointment through
 * ISender. Start launches the loop on the thread pool and keeps its cancellation source and task,
 * and StopAsync cancels, awaits and resets both so that Start can run again. Each tick opens its
 * own DI scope and disposes it when the tick ends. Errors are logged and the loop carries on, and
 * only cancellation ends it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Modules;
using Synaptrix;

namespace Lorrenix.Services;

/// <summary>
/// Ciclo in background che periodicamente rielabora i mapping GCal in attesa:
/// ritenta l'invio degli appuntamenti restituiti da
/// <see cref="IGoogleCalendarEventMappingRepository.GetPendingAsync"/>.
/// </summary>
public sealed class GoogleCalendarSyncPollingHost : IDisposable
{
    /// <summary>Intervallo di tick applicativo. Bilanciare latenza-retry vs carico API.</summary>
    public static readonly TimeSpan DefaultInterval = TimeSpan.FromMinutes(5);

    /// <summary>Delay iniziale prima del primo giro.</summary>
    public static readonly TimeSpan StartupDelay = TimeSpan.FromSeconds(45);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<GoogleCalendarSyncPollingHost> _logger;

    /// <summary>
    /// Both fields are null while the host is stopped; Start sets them together and StopAsync
    /// clears them together.
    /// </summary>
    private CancellationTokenSource? _cts;
    private Task? _loop;

    public GoogleCalendarSyncPollingHost(
        IServiceScopeFactory scopeFactory,
        ILogger<GoogleCalendarSyncPollingHost> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public void Start(TimeSpan? interval = null)
    {
        // A second Start while the loop exists is ignored, so the first interval stays in effect.
        if (_loop is not null) return;
        var period = interval ?? DefaultInterval;
        _cts = new CancellationTokenSource();
        _loop = Task.Run(() => RunLoopAsync(period, _cts.Token));
        _logger.LogInformation("GCal retry polling avviato (intervallo {Interval}).", period);
    }

    public async Task StopAsync()
    {
        if (_cts is null) return;
        try
        {
            await _cts.CancelAsync();
            if (_loop is not null)
            {
                try { await _loop; } catch (OperationCanceledException) { }
            }
        }
        finally
        {
            // This runs even if awaiting the loop throws, so the host always returns to the
            // stopped state and Start works again.
            _cts.Dispose();
            _cts = null;
            _loop = null;
            _logger.LogInformation("GCal retry polling fermato.");
        }
    }

    private async Task RunLoopAsync(TimeSpan period, CancellationToken ct)
    {
        try
        {
            await Task.Delay(StartupDelay, ct);
            using var timer = new PeriodicTimer(period);

            // The first tick runs at once because PeriodicTimer's first wait completes only after
            // a full period; with the defaults, ticks fall at about 45 s, 5 min 45 s and 10 min 45
            // s after Start.
            await TickAsync(ct);
            while (await timer.WaitForNextTickAsync(ct))
            {
                await TickAsync(ct);
            }
        }
        catch (OperationCanceledException)
        {
            // arresto pulito
        }
    }

    private async Task TickAsync(CancellationToken ct)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();

            // Salta il tick se il modulo è disabilitato.
            var moduleRegistry = scope.ServiceProvider.GetRequiredService<IModuleRegistry>();
            if (!moduleRegistry.IsEnabled(LorrenixModule.GoogleCalendarSync)) return;

            var mappingRepo = scope.ServiceProvider.GetRequiredService<IGoogleCalendarEventMappingRepository>();
            var sender = scope.ServiceProvider.GetRequiredService<ISender>();

            // GetPendingAsync alone decides which mappings are due; an empty list makes the tick a
            // no-op and nothing is logged.
            IReadOnlyList<GoogleCalendarEventMapping> pending = await mappingRepo.GetPendingAsync(ct);

            int okCount = 0;
            foreach (var m in pending)
            {
                // The token is checked between appointments, so a stop does not wait for the rest
                // of the list.
                ct.ThrowIfCancellationRequested();
                try
                {
                    // The command gets default instead of ct, so StopAsync does not cancel a send
                    // already in flight; cancellation takes effect only before the next item.
                    await sender.Send(new SyncAppointmentToGoogleCalendarCommand(m.AppointmentId.Value), default);
                    okCount++;
                }
                catch (Exception ex)
                {
                    // A failure on one appointment is logged and the remaining appointments are
                    // still sent.
                    _logger.LogWarning(ex, "GCal retry: errore su appuntamento {Id}.", m.AppointmentId.Value);
                }
            }

            if (okCount > 0)
            {
                _logger.LogInformation("GCal retry: {Count} appuntamenti rielaborati.", okCount);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so that RunLoopAsync's catch ends the loop instead of
            // logging it as a tick error.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GCal retry: errore nel ciclo, riprovo al prossimo tick.");
        }
    }

    public void Dispose()
    {
        // Best-effort sincrono.
        try
        {
            StopAsync().GetAwaiter().GetResult();
        }
        catch
        {
            // shutdown best-effort
        }
    }
}
