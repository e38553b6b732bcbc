/*
 * Runs help searches through a sender, fills result items and, when a local language model is
 * ready, streams an answer that uses those results as context. It follows model availability
 * through an event subscription and offers a model download with progress and cancellation. It
 * raises events so a subscriber can open a result's source document or close the drawer. Search
 * and generation share Query, Results and several flags that drive computed properties such as
 * CanGenerate. Each long operation creates its own cancellation source when it starts and disposes
 * it in its finally block.
 */
using System.Collections.ObjectModel;
using System.Text;
using Lorrenix.Application.Help;
using Lorrenix.Application.Help.Queries.SearchHelp;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Help;

public partial class HelpViewModel : ViewModelBase, IDisposable
{
    private readonly ISender _sender;
    private readonly IModelDownloadService _downloadService;
    private readonly ILlmGeneratorService _llm;
    private readonly IHelpSearchService _helpSearch;
    private CancellationTokenSource? _downloadCts;
    private CancellationTokenSource? _generateCts;

    [ObservableProperty] private string _query = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasResults), nameof(HasNoResults), nameof(CanGenerate))]
    private ObservableCollection<HelpResultItemViewModel> _results = [];
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasNoResults), nameof(CanGenerate))]
    private bool _isSearching;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasError), nameof(HasNoResults))]
    private string? _errorMessage;
    /// <summary>
    /// This flag is not observable. It is set by the first search and never reset, so HasNoResults
    /// stays false until a query has actually been run.
    /// </summary>
    private bool _hasSearched;

    [ObservableProperty, NotifyPropertyChangedFor(
        nameof(IsAiPanelVisible), nameof(IsAiBannerVisible), nameof(IsAiModelMissing),
        nameof(IsAiReady), nameof(IsAiLoading), nameof(IsAiFaulted), nameof(CanGenerate))]
    private LlmAvailability _llmStatus;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsAiBannerVisible), nameof(IsAiModelMissing), nameof(CanGenerate))]
    private bool _isDownloading;
    [ObservableProperty] private double _downloadPercent;
    [ObservableProperty] private string _downloadStatus = string.Empty;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanGenerate), nameof(HasAnswer))]
    private bool _isGenerating;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasAnswer))]
    private string _answer = string.Empty;

    public event Action? CloseDrawerRequested;
    public event Action<IHelpSearchService, string, string?>? OpenDocumentRequested;

    public bool HasResults => Results.Count > 0;
    public bool HasNoResults => !IsSearching && !HasError && _hasSearched && Results.Count == 0;
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    public bool IsAiPanelVisible => LlmStatus != LlmAvailability.NotSupported;
    /// <summary>
    /// Ready and NotSupported hide the banner unless a download is running.
    /// </summary>
    public bool IsAiBannerVisible => IsDownloading
        || LlmStatus == LlmAvailability.ModelMissing
        || LlmStatus == LlmAvailability.Loading
        || LlmStatus == LlmAvailability.Faulted;
    /// <summary>
    /// This is false during a download, so the missing-model prompt is not offered again;
    /// DownloadModelAsync also refuses to start twice.
    /// </summary>
    public bool IsAiModelMissing => LlmStatus == LlmAvailability.ModelMissing && !IsDownloading;
    public bool IsAiReady => LlmStatus == LlmAvailability.Ready;
    public bool IsAiLoading => LlmStatus == LlmAvailability.Loading;
    public bool IsAiFaulted => LlmStatus == LlmAvailability.Faulted;
    public bool HasAnswer => !string.IsNullOrWhiteSpace(Answer) || IsGenerating;
    /// <summary>
    /// Generation needs a ready model, at least one result and no search or generation already
    /// running.
    /// </summary>
    public bool CanGenerate => IsAiReady && !IsGenerating && !IsSearching && HasResults;
    /// <summary>
    /// For example, an ExpectedSizeBytes of 2147483648 gives "2.00" GB, with the current culture's
    /// decimal separator. A dash is shown when the service has no model info.
    /// </summary>
    public string ModelSizeLabel => _llm.ModelInfo is { } info
        ? $"{info.ExpectedSizeBytes / (1024d * 1024d * 1024d):F2} GB"
        : "—";

    public HelpViewModel(
        ISender sender,
        IModelDownloadService downloadService,
        ILlmGeneratorService llm,
        IHelpSearchService helpSearch)
    {
        _sender = sender;
        _downloadService = downloadService;
        _llm = llm;
        _helpSearch = helpSearch;
        // This assigns the backing field directly, so no notifications fire during construction.
        // Later changes arrive through the setter in OnLlmAvailabilityChanged.
        _llmStatus = _llm.Availability;
        _llm.AvailabilityChanged += OnLlmAvailabilityChanged;
        // The probe runs fire-and-forget. ProbeLlmAsync swallows every exception, so the discarded
        // task never ends faulted.
        _ = ProbeLlmAsync();
    }

    private async Task ProbeLlmAsync()
    {
        try
        {
            // This load cannot be cancelled. Its outcome reaches the view through
            // AvailabilityChanged rather than through a return value.
            await _llm.EnsureLoadedAsync(CancellationToken.None);
        }
        catch { /* lasciamo Faulted/ModelMissing */ }
    }

    private void OnLlmAvailabilityChanged()
    {
        // The handler re-reads Availability instead of taking it as an argument. The setter then
        // notifies every AI-dependent property.
        LlmStatus = _llm.Availability;
    }

    [RelayCommand]
    private async Task SearchAsync()
    {
        // Blank queries and re-entry during a running search are ignored.
        if (string.IsNullOrWhiteSpace(Query) || IsSearching) return;

        IsSearching = true;
        ErrorMessage = null;
        // Old hits and the old answer are cleared before the request, so a failed search shows an
        // empty list and an error instead of stale results.
        Results.Clear();
        Answer = string.Empty;
        _hasSearched = true;

        try
        {
            var result = await _sender.Send(new SearchHelpQuery(Query.Trim(), 5));
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            foreach (var hit in result.Value)
            {
                Results.Add(new HelpResultItemViewModel(
                    hit.Section, hit.Title, hit.Content, hit.Score, hit.SourceFile, hit.Anchor));
            }
            // These notifications are needed because the Results instance itself never changes.
            OnPropertyChanged(nameof(HasResults));
            OnPropertyChanged(nameof(HasNoResults));
            OnPropertyChanged(nameof(CanGenerate));
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Errore: {ex.Message}";
        }
        finally
        {
            IsSearching = false;
        }

        // This runs after the finally block, so IsSearching is already false, which CanGenerate
        // requires. GenerateAsync handles its own failures.
        if (IsAiReady && HasResults)
        {
            await GenerateAsync();
        }
    }

    [RelayCommand]
    private async Task DownloadModelAsync()
    {
        // The download does not start while another is running or when the service exposes no
        // model info.
        if (IsDownloading || _llm.ModelInfo is not { } info) return;

        IsDownloading = true;
        DownloadPercent = 0;
        DownloadStatus = "Connessione in corso...";
        _downloadCts = new CancellationTokenSource();

        // A null Percent is shown as 0.
        var progress = new Progress<ModelDownloadProgress>(p =>
        {
            DownloadPercent = p.Percent ?? 0;
            DownloadStatus = FormatProgress(p);
        });

        try
        {
            // The expected SHA256 goes to the download service, and its Verifying phase is
            // reported through progress.
            var dlResult = await _downloadService.DownloadFileAsync(
                info.DownloadUrl,
                info.DestinationPath,
                info.ExpectedSha256,
                progress,
                _downloadCts.Token);

            if (dlResult.IsError)
            {
                DownloadStatus = $"Errore: {dlResult.FirstError.Description}";
                return;
            }

            DownloadStatus = "Caricamento modello in memoria...";
            // After a successful download the model is loaded straight away. "Modello pronto." is
            // shown only when Availability reports Ready; otherwise the loading text stays and the
            // banner follows the new status.
            await _llm.EnsureLoadedAsync(CancellationToken.None);
            if (_llm.Availability == LlmAvailability.Ready)
                DownloadStatus = "Modello pronto.";
        }
        catch (OperationCanceledException)
        {
            DownloadStatus = "Download annullato.";
        }
        catch (Exception ex)
        {
            DownloadStatus = $"Errore: {ex.Message}";
        }
        finally
        {
            IsDownloading = false;
            _downloadCts?.Dispose();
            _downloadCts = null;
        }
    }

    [RelayCommand]
    private void CancelDownload() => _downloadCts?.Cancel();

    private static string FormatProgress(ModelDownloadProgress p)
    {
        var received = FormatBytes(p.BytesReceived);
        var total = p.TotalBytes is { } t ? FormatBytes(t) : "?";
        // The speed suffix is left out when the rate is unknown or zero.
        var speed = p.BytesPerSecond is { } bps && bps > 0 ? $" — {FormatBytes((long)bps)}/s" : "";
        return p.Phase switch
        {
            DownloadPhase.Connecting => "Connessione in corso...",
            DownloadPhase.Downloading => $"Download {received} / {total}{speed}",
            DownloadPhase.Verifying => "Verifica integrità (SHA256)...",
            DownloadPhase.Completed => "Completato.",
            _ => "",
        };
    }

    /// <summary>
    /// For example, 1572864 bytes is at least 1 MiB and below 1 GiB, so it gives "1.5 MB".
    /// </summary>
    private static string FormatBytes(long b) => b switch
    {
        < 1024 => $"{b} B",
        < 1024 * 1024 => $"{b / 1024d:F1} KB",
        < 1024L * 1024 * 1024 => $"{b / (1024d * 1024):F1} MB",
        _ => $"{b / (1024d * 1024 * 1024):F2} GB",
    };

    [RelayCommand]
    private async Task GenerateAsync()
    {
        // This repeats the CanGenerate check, because SearchAsync calls this method directly and
        // not through the command.
        if (!CanGenerate) return;

        IsGenerating = true;
        Answer = string.Empty;
        _generateCts = new CancellationTokenSource();

        // Each result becomes one context entry of the form "[Section] Title" followed by its
        // content, in result order.
        var context = new List<string>(Results.Count);
        foreach (var r in Results)
            context.Add($"[{r.Section}] {r.Title}\n{r.Content}");

        var sb = new StringBuilder();
        try
        {
            await foreach (var token in _llm.GenerateAsync(Query.Trim(), context, _generateCts.Token))
            {
                sb.Append(token);
                // The full accumulated text is assigned on every token, so a bound view shows the
                // answer as it grows.
                Answer = sb.ToString();
            }
        }
        catch (OperationCanceledException)
        {
            // Risposta parziale accettata.
        }
        catch (Exception ex)
        {
            // An error message replaces any partial answer already streamed.
            Answer = $"Errore generazione: {ex.Message}";
        }
        finally
        {
            IsGenerating = false;
            _generateCts?.Dispose();
            _generateCts = null;
        }
    }

    [RelayCommand]
    private void CancelGeneration() => _generateCts?.Cancel();

    [RelayCommand]
    private void OpenDocument(HelpResultItemViewModel? item)
    {
        // Items that are null or have no source file are ignored. The anchor may be null.
        if (item is null || string.IsNullOrWhiteSpace(item.SourceFile)) return;
        OpenDocumentRequested?.Invoke(_helpSearch, item.SourceFile, item.Anchor);
    }

    [RelayCommand]
    private void CloseDrawer() => CloseDrawerRequested?.Invoke();

    public void Dispose()
    {
        // Unsubscribing means the service no longer holds a reference to this view model. Both
        // operations are cancelled before their sources are disposed.
        _llm.AvailabilityChanged -= OnLlmAvailabilityChanged;
        _downloadCts?.Cancel();
        _generateCts?.Cancel();
        _downloadCts?.Dispose();
        _generateCts?.Dispose();
    }
}
