/*
 * Backs the AI model settings screen: it lists every model variant grouped by family, tracks which
 * one the user picks, saves that choice, and downloads the picked file. Availability events from
 * the generator service and state events from the download tracker feed the status properties. The
 * download command reports progress and its final message only through the tracker, and the
 * tracker's StateChanged handler copies those values back into the bound properties. Both event
 * subscriptions are made in the constructor and must be removed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public sealed partial class AiSettingsViewModel : ViewModelBase, IDisposable
{
    private readonly ILlmModelSelectionService _selection;
    private readonly ILlmGeneratorService _llmGenerator;
    private readonly IModelDownloadService _download;
    private readonly IModelDownloadTracker _tracker;

    public IReadOnlyList<ModelFamilyGroupViewModel> FamilyGroups { get; }

    /// <summary>
    /// Changing the selection re-raises the properties derived from it, so the unsaved-change flag,
    /// file-presence flag and download hint refresh together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasUnsavedChange), nameof(IsSelectedFilePresent), nameof(DownloadInfoText))]
    private LlmVariantItemViewModel? _selectedItem;

    /// <summary>
    /// Compares by variant Id, so choosing the already saved variant again counts as no change.
    /// </summary>
    public bool HasUnsavedChange =>
        SelectedItem is not null && SelectedItem.Variant.Id != _selection.SavedVariant.Id;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ActiveVariantDisplayText), nameof(HasPendingRestart))]
    private LlmAvailability _llmStatus;

    public bool HasPendingRestart
    {
        get
        {
            // True only when a model is loaded whose path does not end with the saved file name
            // (case-insensitive), e.g. loaded ".../a.bin" with saved "b.bin" gives true; with no
            // loaded model it is false.
            var loaded = _llmGenerator.ModelInfo;
            return loaded is not null
                && !loaded.DestinationPath.EndsWith(_selection.SavedVariant.FileName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// With nothing selected this reports true, so the missing-file state only applies to a real
    /// selection.
    /// </summary>
    public bool IsSelectedFilePresent =>
        SelectedItem is null || _selection.IsVariantFilePresent(SelectedItem.Variant);

    public string DownloadInfoText =>
        SelectedItem is not null
            ? $"Il modello selezionato non è ancora scaricato ({SelectedItem.SizeLabel}). Scaricalo per poterlo usare."
            : string.Empty;

    public string ActiveVariantDisplayText
    {
        get
        {
            // The non-ready states take priority; only after them is the loaded model's name
            // shown.
            if (LlmStatus is LlmAvailability.NotSupported) return "Non supportato su questa piattaforma.";
            if (LlmStatus is LlmAvailability.ModelMissing) return "Nessun modello caricato.";
            if (LlmStatus is LlmAvailability.Loading) return "Caricamento in corso…";
            if (LlmStatus is LlmAvailability.Faulted) return "Errore durante il caricamento.";

            var info = _llmGenerator.ModelInfo;
            if (info is not null)
            {
                var fileName = Path.GetFileName(info.DestinationPath);
                // Maps the loaded file back to its variant by exact, case-sensitive file name and
                // falls back to the raw file name when none matches.
                var variant = _selection.AllVariants.FirstOrDefault(v => v.FileName == fileName);
                return variant is not null ? variant.DisplayName : fileName;
            }

            return "Pronto";
        }
    }

    [ObservableProperty]
    private bool _isDownloading;

    [ObservableProperty]
    private double _downloadPercent;

    [ObservableProperty]
    private string _downloadStatusText = string.Empty;

    public AiSettingsViewModel(
        ILlmModelSelectionService selection,
        ILlmGeneratorService llmGenerator,
        IModelDownloadService download,
        IModelDownloadTracker tracker)
    {
        _selection = selection;
        _llmGenerator = llmGenerator;
        _download = download;
        _tracker = tracker;

        _llmStatus = llmGenerator.Availability;
        llmGenerator.AvailabilityChanged += OnLlmAvailabilityChanged;

        var allItems = selection.AllVariants
            .Select(v => new LlmVariantItemViewModel(v, selection, OnVariantSelected))
            .ToList();

        // GroupBy keeps the order in which each family first appears, and each group takes its
        // description from its first variant.
        FamilyGroups = allItems
            .GroupBy(i => i.Variant.FamilyName)
            .Select(g => new ModelFamilyGroupViewModel(
                g.Key,
                g.First().Variant.Description,
                g.ToList()))
            .ToList();

        _tracker.StateChanged += OnTrackerStateChanged;

        // A download that is already running takes precedence: the screen mirrors its progress and
        // selects the variant being downloaded instead of the saved one. If no item has a matching
        // Id, SetSelection(null) leaves everything unselected.
        if (_tracker.IsActive && _tracker.Variant is { } active)
        {
            IsDownloading = true;
            DownloadPercent = _tracker.Percent;
            DownloadStatusText = _tracker.StatusText;
            SetSelection(allItems.FirstOrDefault(i => i.Variant.Id == active.Id));
        }
        else
        {
            var preferred = selection.SavedVariant;
            SetSelection(allItems.FirstOrDefault(i => i.Variant.Id == preferred.Id));
        }
    }

    [RelayCommand]
    private void SaveSelection()
    {
        if (SelectedItem is null) return;
        _selection.SelectVariant(SelectedItem.Variant.Id);
        OnPropertyChanged(nameof(HasUnsavedChange));
        OnPropertyChanged(nameof(HasPendingRestart));
    }

    [RelayCommand(CanExecute = nameof(CanDownload))]
    private async Task DownloadModelAsync()
    {
        if (SelectedItem is null) return;

        // The variant is saved before downloading, so the finished file belongs to the saved
        // choice and HasUnsavedChange becomes false.
        _selection.SelectVariant(SelectedItem.Variant.Id);
        OnPropertyChanged(nameof(HasUnsavedChange));

        var variant = SelectedItem.Variant;
        var destPath = _selection.GetModelPath(variant);
        var cts = new CancellationTokenSource();

        // The token source goes to the tracker, which lets CancelDownload stop this download
        // through it.
        _tracker.Start(variant, cts);

        var progress = new Progress<ModelDownloadProgress>(p =>
        {
            // A missing percentage is reported as 0.
            _tracker.Update(p.Percent.GetValueOrDefault(), FormatProgress(p));
        });

        try
        {
            var result = await _download.DownloadFileAsync(
                variant.DownloadUrl, destPath, variant.ExpectedSha256, progress, cts.Token);

            if (result.IsError)
            {
                // Only the first error's description is shown.
                _tracker.Finish($"Errore: {result.Errors[0].Description}");
                return;
            }

            _tracker.Finish("Download completato. Riavvia l'app per attivare il modello.");
            OnPropertyChanged(nameof(IsSelectedFilePresent));
            OnPropertyChanged(nameof(HasPendingRestart));
        }
        catch (OperationCanceledException)
        {
            _tracker.Finish("Download annullato.");
        }
        catch (Exception ex)
        {
            _tracker.Finish($"Errore: {ex.Message}");
        }
    }

    private bool CanDownload() => !IsDownloading && SelectedItem is not null;

    [RelayCommand]
    private void CancelDownload() => _tracker.Cancel();

    private void OnVariantSelected(string variantId)
    {
        var item = FamilyGroups
            .SelectMany(g => g.Variants)
            .FirstOrDefault(i => i.Variant.Id == variantId);
        SetSelection(item);
    }

    private void SetSelection(LlmVariantItemViewModel? item)
    {
        foreach (var group in FamilyGroups)
            foreach (var v in group.Variants)
                v.IsSelected = v == item;

        SelectedItem = item;
        // Clears leftover status text from a finished or failed download when switching variants,
        // but keeps it while a download is still running.
        if (!IsDownloading) DownloadStatusText = string.Empty;
    }

    private void OnTrackerStateChanged()
    {
        IsDownloading = _tracker.IsActive;
        DownloadPercent = _tracker.Percent;
        DownloadStatusText = _tracker.StatusText;
        // CanDownload reads IsDownloading, so the command has to re-check whether it can run each
        // time the tracker changes.
        DownloadModelCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(IsSelectedFilePresent));
        OnPropertyChanged(nameof(HasPendingRestart));
    }

    private void OnLlmAvailabilityChanged()
    {
        LlmStatus = _llmGenerator.Availability;
    }

    private static string FormatProgress(ModelDownloadProgress p)
    {
        // Values from 1 GiB upwards show two decimals in GB, smaller ones whole MB: 1,610,612,736
        // bytes gives "1.50 GB" and 524,288,000 gives "500 MB".
        static string Fmt(long b) => b >= 1_073_741_824
            ? $"{b / 1_073_741_824.0:F2} GB"
            : $"{b / 1_048_576.0:F0} MB";

        var rcvd = Fmt(p.BytesReceived);
        var total = p.TotalBytes.HasValue ? Fmt(p.TotalBytes.Value) : "?";
        // The speed suffix appears only when a positive rate is known; a null or zero rate drops
        // it.
        var speed = p.BytesPerSecond is > 0
            ? $" — {Fmt((long)p.BytesPerSecond.Value)}/s"
            : "";

        // Only the Downloading phase shows byte counts; unknown phases give an empty string.
        return p.Phase switch
        {
            DownloadPhase.Connecting => "Connessione in corso…",
            DownloadPhase.Downloading => $"Download {rcvd} / {total}{speed}",
            DownloadPhase.Verifying => "Verifica integrità (SHA256)…",
            DownloadPhase.Completed => "Completato.",
            _ => string.Empty,
        };
    }

    public void Dispose()
    {
        // Unsubscribing stops the services from keeping this view model reachable through their
        // event handlers.
        _llmGenerator.AvailabilityChanged -= OnLlmAvailabilityChanged;
        _tracker.StateChanged -= OnTrackerStateChanged;
    }
}
