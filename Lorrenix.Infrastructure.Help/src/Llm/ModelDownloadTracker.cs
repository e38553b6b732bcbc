using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The one model download in progress, shared by the screens that show it, so that leaving and
/// reopening the AI settings still shows (and can cancel) a running download.
/// </summary>
public sealed class ModelDownloadTracker : IModelDownloadTracker
{
    private readonly object _lock = new();
    private CancellationTokenSource? _cts;

    public bool IsActive { get; private set; }
    public LlmModelVariant? Variant { get; private set; }
    public double Percent { get; private set; }
    public string StatusText { get; private set; } = string.Empty;
    public event Action? StateChanged;

    public void Start(LlmModelVariant variant, CancellationTokenSource cts)
    {
        lock (_lock)
        {
            _cts = cts;
            IsActive = true;
            Variant = variant;
            Percent = 0;
            StatusText = "Connessione in corso…";
        }
        StateChanged?.Invoke();
    }

    public void Update(double percent, string statusText)
    {
        lock (_lock)
        {
            // A progress report that arrives after Finish leaves the final message in place.
            if (!IsActive) return;
            Percent = percent;
            StatusText = statusText;
        }
        StateChanged?.Invoke();
    }

    public void Finish(string finalMessage)
    {
        lock (_lock)
        {
            IsActive = false;
            StatusText = finalMessage;
            _cts?.Dispose();
            _cts = null;
        }
        StateChanged?.Invoke();
    }

    public void Cancel()
    {
        lock (_lock) _cts?.Cancel();
    }
}
