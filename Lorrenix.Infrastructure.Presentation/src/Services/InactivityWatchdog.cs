using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.Commands.LogoutOperator;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Logs the current operator out once the timeout passed to <see cref="Start"/> elapses without
/// any <see cref="RegisterActivity"/> call. The timer fires once; a new Start arms it again.
/// </summary>
public sealed class InactivityWatchdog : IInactivityWatchdog, IDisposable
{
    private readonly ISender _sender;
    private readonly object _lock = new();
    private Timer? _timer;
    private TimeSpan _timeout;
    // Bumped on every Start/Stop so a callback of a replaced timer does nothing.
    private int _generation;

    public InactivityWatchdog(ISender sender)
    {
        _sender = sender;
    }

    public void Start(TimeSpan timeout)
    {
        lock (_lock)
        {
            _timer?.Dispose();
            _timeout = timeout;
            var generation = ++_generation;
            _timer = new Timer(_ => OnTimeout(generation), null, timeout, Timeout.InfiniteTimeSpan);
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            _generation++;
            _timer?.Dispose();
            _timer = null;
        }
    }

    public void RegisterActivity()
    {
        lock (_lock)
        {
            _timer?.Change(_timeout, Timeout.InfiniteTimeSpan);
        }
    }

    private void OnTimeout(int generation)
    {
        lock (_lock)
        {
            if (generation != _generation || _timer is null) return;
            _timer.Dispose();
            _timer = null;
        }
        _ = LogoutAsync();
    }

    private async Task LogoutAsync()
    {
        try
        {
            await _sender.Send(new LogoutOperatorCommand());
        }
        catch
        {
            // The next activity check or a manual logout takes over.
        }
    }

    public void Dispose() => Stop();
}
