/*
 * Backs the detail screen of one patient clinical file. Loading a file builds one component editor
 * per component that the profile allows, plus a sidebar item for each editor, and opens the first
 * editor. Each edit re-merges all editors over the last loaded or saved components to refresh the
 * sidebar content flags and the allergy, red-flag and clinical-risk banners. Saving sends the
 * merged components as an update command and adopts the returned components as the new starting
 * point. The two export commands obtain PDF bytes through the sender and write them to a file the
 * user picks, and reload re-fetches the file and rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFile;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFileAuditLog;
using Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Application.PatientFiles.Queries.GetPatientFile;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public partial class PatientFileDetailViewModel : ViewModelBase
{
    private readonly ISender _sender;
    private readonly IStorageProviderAccessor _storageAccessor;
    /// <summary>
    /// Custom body chart views that are handed to every body chart editor each time the file is
    /// loaded.
    /// </summary>
    private readonly IReadOnlyList<BodyChartViewDef> _globalCustomViews;

    [ObservableProperty]
    private string _id = string.Empty;

    [ObservableProperty]
    private string _patientCustomerId = string.Empty;

    [ObservableProperty]
    private ProfessionalProfile _profile;

    [ObservableProperty]
    private PatientFileLifecycleStatus _status;

    [ObservableProperty]
    private DateTimeOffset _openedAt;

    [ObservableProperty]
    private DateTimeOffset _lastUpdatedAt;

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _isExporting;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _statusMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasActiveEditor))]
    private ClinicalComponentEditor? _activeEditor;

    [ObservableProperty]
    private string? _allergiesAlert;

    [ObservableProperty]
    private string? _redFlagsAlert;

    [ObservableProperty]
    private string? _clinicalRiskAlert;

    /// <summary>
    /// Save and alert recomputation start from this value and let each editor apply its part in
    /// turn. It is replaced only by a load or a successful save, never by edits alone.
    /// </summary>
    private ClinicalComponents _baseline = ClinicalComponents.Empty;

    /// <summary>
    /// Sidebar items and Editors are built together in LoadFrom and matched by Code, and lookups
    /// take the first match.
    /// </summary>
    public ObservableCollection<ComponentSidebarItemViewModel> Sidebar { get; } = new();
    public ObservableCollection<ClinicalComponentEditor> Editors { get; } = new();

    public PatientFileDetailViewModel(
        ISender sender,
        IStorageProviderAccessor storageAccessor,
        PatientFileDto dto,
        string patientDisplayName,
        IReadOnlyList<BodyChartViewDef> globalCustomViews)
    {
        _sender = sender;
        _storageAccessor = storageAccessor;
        _globalCustomViews = globalCustomViews;
        PatientDisplayName = patientDisplayName;
        LoadFrom(dto);
    }

    public string PatientDisplayName { get; }
    /// <summary>
    /// These flags have no backing fields, so their change notifications come from the
    /// NotifyPropertyChangedFor attribute and from the partial hooks below.
    /// </summary>
    public bool HasActiveEditor => ActiveEditor is not null;
    public bool HasAllergiesAlert => !string.IsNullOrEmpty(AllergiesAlert);
    public bool HasRedFlagsAlert => !string.IsNullOrEmpty(RedFlagsAlert);
    public bool HasClinicalRiskAlert => !string.IsNullOrEmpty(ClinicalRiskAlert);

    /// <summary>
    /// The generated setter of each alert calls its hook, so the bound Has flag refreshes whenever
    /// the alert text changes.
    /// </summary>
    partial void OnAllergiesAlertChanged(string? value) => OnPropertyChanged(nameof(HasAllergiesAlert));

    partial void OnRedFlagsAlertChanged(string? value) => OnPropertyChanged(nameof(HasRedFlagsAlert));

    partial void OnClinicalRiskAlertChanged(string? value) => OnPropertyChanged(nameof(HasClinicalRiskAlert));

    /// <summary>
    /// Rebuilds all state and both collections from scratch. It is called by the constructor and by
    /// a successful reload, so any unsaved edits are discarded.
    /// </summary>
    public void LoadFrom(PatientFileDto dto)
    {
        Id = dto.Id;
        PatientCustomerId = dto.PatientCustomerId;
        Profile = dto.Profile;
        Status = dto.Status;
        OpenedAt = dto.OpenedAt;
        LastUpdatedAt = dto.LastUpdatedAt;
        _baseline = dto.Components;

        Editors.Clear();
        Sidebar.Clear();

        // The factory decides which components this profile gets, and their order sets both the
        // sidebar order and the merge order.
        var available = ClinicalComponentEditorFactory.CreateForProfile(dto.Profile);
        foreach (var editor in available)
        {
            editor.LoadFrom(dto.Components);
            if (editor is BodyChartEditorViewModel bcEditor)
            {
                // Body chart editors receive the global custom views after their data is loaded.
                bcEditor.SetGlobalCustomViews(_globalCustomViews);
            }
            // The handler is attached only after the editor is loaded and configured, so setting
            // it up triggers no recomputation. From then on, any property change on any editor
            // re-merges all editors.
            editor.PropertyChanged += (_, _) => RecomputeAlertsAndContent();
            Editors.Add(editor);
            Sidebar.Add(new ComponentSidebarItemViewModel(
                editor.Code, editor.Title, editor.IsCritical)
            {
                HasContent = editor.HasContent
            });
        }

        // The first component is opened by default.
        if (Sidebar.Count > 0)
        {
            SelectComponent(Sidebar[0]);
        }

        // The initial alerts come straight from the loaded components, because the editors cannot
        // yet hold any edits.
        RecomputeAlerts(dto.Components);
    }

    [RelayCommand]
    private void SelectComponent(ComponentSidebarItemViewModel item)
    {
        // The command parameter comes from the view and may be null.
        if (item is null) return;
        foreach (var sidebarItem in Sidebar)
        {
            // Reference equality marks only the clicked instance as selected.
            sidebarItem.IsSelected = ReferenceEquals(sidebarItem, item);
        }
        // ActiveEditor becomes null if no editor has the item's code.
        ActiveEditor = Editors.FirstOrDefault(e => e.Code == item.Code);
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // The flag blocks re-entrant saves while a save is in flight, and the finally block always
        // clears it.
        if (IsSaving) return;
        IsSaving = true;
        ErrorMessage = null;
        StatusMessage = null;

        try
        {
            // Assemble ClinicalComponents from all editors
            var merged = _baseline;
            // Each editor receives the previous editor's output, so a later editor sees the
            // changes of earlier ones.
            foreach (var editor in Editors)
            {
                merged = editor.WriteTo(merged);
            }

            var command = new UpdatePatientFileCommand(PatientCustomerId, Id, merged);
            var result = await _sender.Send(command);

            // On failure the baseline and LastUpdatedAt stay unchanged, and the editors keep their
            // unsaved edits.
            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            LastUpdatedAt = result.Value.LastUpdatedAt;
            // The server's components become the new baseline for later merges and exports.
            _baseline = result.Value.Components;

            // Refresh sidebar HasContent flags from editors
            foreach (var item in Sidebar)
            {
                // First cannot miss here, because every sidebar item was created from an editor
                // with the same code.
                var editor = Editors.First(e => e.Code == item.Code);
                item.HasContent = editor.HasContent;
            }

            RecomputeAlerts(result.Value.Components);
            // History entries stamped exactly with the returned LastUpdatedAt count as this save's
            // changes. For example, two such entries produce "Salvati 2 componenti.", and none
            // produce the no-changes message.
            var changedCount = result.Value.History.Count(h => h.ChangedAt == result.Value.LastUpdatedAt);
            StatusMessage = changedCount == 0
                ? "Nessuna modifica da salvare."
                : $"Salvati {changedCount} componenti.";
        }
        catch (Exception exc)
        {
            ErrorMessage = exc.Message;
        }
        finally
        {
            IsSaving = false;
        }
    }

    [RelayCommand]
    private async Task ExportClinicalProfileAsync()
    {
        // The same IsExporting flag also guards the audit log export, so only one export runs at a
        // time.
        if (IsExporting) return;
        IsExporting = true;
        ErrorMessage = null;

        try
        {
            // Views are resolved from the baseline, not from unsaved edits.
            var bodyChartViews = await BuildBodyChartViewsAsync();

            var command = new ExportPatientFileCommand(PatientCustomerId, Id, PatientDisplayName)
            {
                BodyChartViews = bodyChartViews
            };
            var result = await _sender.Send(command);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            var storageProvider = _storageAccessor.GetStorageProvider();
            // With no storage provider, the generated PDF is dropped without any message.
            if (storageProvider is null) return;

            // Spaces become underscores, so a name "A B" suggests CartellaClinica_A_B_ followed by
            // the local date as yyyyMMdd.
            var safeName = PatientDisplayName.Replace(' ', '_');
            var suggestedFileName = $"CartellaClinica_{safeName}_{DateTime.Now:yyyyMMdd}.pdf";
            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Esporta Cartella Clinica",
                SuggestedFileName = suggestedFileName,
                FileTypeChoices = new[] { new FilePickerFileType("PDF") { Patterns = new[] { "*.pdf" } } }
            });

            // A null file means the user cancelled the picker.
            if (file is null) return;

            // The whole PDF byte array is written, and the stream is disposed when the method
            // exits.
            await using var stream = await file.OpenWriteAsync();
            await stream.WriteAsync(result.Value);
            StatusMessage = "Cartella clinica esportata.";
        }
        catch (Exception exc)
        {
            ErrorMessage = exc.Message;
        }
        finally
        {
            IsExporting = false;
        }
    }

    /// <summary>
    /// Builds the list of body chart views to include in the PDF export.
    /// Each entry carries the image bytes and the chosen visual/view metadata.
    /// </summary>
    private async Task<IReadOnlyList<BodyChartViewExportData>> BuildBodyChartViewsAsync()
    {
        // A missing body chart or an empty drawing list yields no views.
        var drawings = _baseline.BodyChart?.Drawings ?? Array.Empty<BodyChartDrawing>();
        if (drawings.Count == 0)
        {
            return Array.Empty<BodyChartViewExportData>();
        }

        // Only the first body chart editor is used to look up view definitions.
        var bcEditor = Editors.OfType<BodyChartEditorViewModel>().FirstOrDefault();
        if (bcEditor is null)
        {
            return Array.Empty<BodyChartViewExportData>();
        }

        var result = new List<BodyChartViewExportData>(drawings.Count);
        foreach (var drawing in drawings)
        {
            // Drawings whose Visuale text does not parse to the enum are skipped.
            if (!Enum.TryParse<BodyChartVisuale>(drawing.Visuale, out var visuale))
                continue;

            var views = bcEditor.GetViewsForVisuale(visuale);
            // A drawing is skipped when its ViewKey matches no view of that visual.
            var viewDef = views.FirstOrDefault(v => v.Key == drawing.ViewKey);
            if (viewDef is null) continue;

            // The image bytes may be null, and the entry is still added.
            var imageBytes = await LoadImageBytesAsync(viewDef.ImageUri);
            result.Add(new BodyChartViewExportData(
                drawing.Visuale, drawing.ViewKey, viewDef.Label, imageBytes));
        }

        return result;
    }

    /// <summary>
    /// The value is tried first as a file path and then as an Avalonia asset URI. A null URI or any
    /// failure while opening the asset returns null, but a read error on an existing file path
    /// propagates to the export's catch block.
    /// </summary>
    private static async Task<byte[]?> LoadImageBytesAsync(string? imageUri)
    {
        if (imageUri is null) return null;

        if (System.IO.File.Exists(imageUri))
            return await System.IO.File.ReadAllBytesAsync(imageUri);

        try
        {
            // The Uri constructor throws on strings it cannot parse, and the catch below turns
            // that into null.
            using var stream = global::Avalonia.Platform.AssetLoader.Open(new Uri(imageUri));
            using var ms = new System.IO.MemoryStream();
            await stream.CopyToAsync(ms);
            return ms.ToArray();
        }
        catch
        {
            return null;
        }
    }

    [RelayCommand]
    private async Task ExportAuditLogAsync()
    {
        // This shares the export flag with the clinical profile export.
        if (IsExporting) return;
        IsExporting = true;
        ErrorMessage = null;

        try
        {
            var command = new ExportPatientFileAuditLogCommand(PatientCustomerId, Id, PatientDisplayName);
            var result = await _sender.Send(command);

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            var storageProvider = _storageAccessor.GetStorageProvider();
            if (storageProvider is null) return;

            var safeName = PatientDisplayName.Replace(' ', '_');
            // The name follows the same pattern as the clinical export, with a LogAccessi_ prefix.
            var suggestedFileName = $"LogAccessi_{safeName}_{DateTime.Now:yyyyMMdd}.pdf";
            var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Esporta Log Accessi (Art. 15 GDPR)",
                SuggestedFileName = suggestedFileName,
                FileTypeChoices = new[] { new FilePickerFileType("PDF") { Patterns = new[] { "*.pdf" } } }
            });

            if (file is null) return;

            await using var stream = await file.OpenWriteAsync();
            await stream.WriteAsync(result.Value);
            StatusMessage = "Log accessi esportato.";
        }
        catch (Exception exc)
        {
            ErrorMessage = exc.Message;
        }
        finally
        {
            IsExporting = false;
        }
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        // No busy flag guards the reload. An error only sets ErrorMessage and leaves the current
        // state untouched.
        var query = new GetPatientFileByIdQuery(PatientCustomerId, Id);
        var result = await _sender.Send(query);
        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }
        LoadFrom(result.Value);
    }

    /// <summary>
    /// Runs on every editor property change. It refreshes every sidebar content flag and recomputes
    /// alerts from the live merge, so the banners reflect unsaved edits.
    /// </summary>
    private void RecomputeAlertsAndContent()
    {
        foreach (var item in Sidebar)
        {
            var editor = Editors.FirstOrDefault(e => e.Code == item.Code);
            if (editor is not null)
            {
                item.HasContent = editor.HasContent;
            }
        }

        var merged = _baseline;
        foreach (var editor in Editors)
        {
            merged = editor.WriteTo(merged);
        }
        RecomputeAlerts(merged);
    }

    /// <summary>
    /// Each alert is set to null when there is nothing to show, which turns its Has flag false.
    /// </summary>
    private void RecomputeAlerts(ClinicalComponents components)
    {
        var allergies = components.AllergieIntolleranze?.Items;
        // The alert shows the total count but at most three allergens. For example, five items
        // give "⚠ 5 ..." followed by the first three names.
        AllergiesAlert = allergies is not null && allergies.Count > 0
            ? $"⚠ {allergies.Count} allergie/intolleranze registrate — {string.Join(", ", allergies.Take(3).Select(i => i.Allergen))}"
            : null;

        var rf = components.RedFlags;
        if (rf is not null)
        {
            var triggered = new List<string>();
            if (rf.UnexplainedWeightLoss) triggered.Add("perdita peso");
            if (rf.ConstantNightPain) triggered.Add("dolore notturno");
            if (rf.Fever) triggered.Add("febbre");
            if (rf.RecentTraumaElderly) triggered.Add("trauma recente");
            if (rf.ProlongedCorticosteroidUse) triggered.Add("corticosteroidi");
            // Non-blank free text in OtherFlags is appended as written.
            if (!string.IsNullOrWhiteSpace(rf.OtherFlags)) triggered.Add(rf.OtherFlags!);
            RedFlagsAlert = triggered.Count == 0
                ? null
                : "🚩 Red flags: " + string.Join(", ", triggered);
        }
        else
        {
            RedFlagsAlert = null;
        }

        var rc = components.RischioClinico;
        if (rc is not null)
        {
            var entries = new List<string>();
            // Null levels and None are left out, and the remaining levels print through their enum
            // names.
            if (rc.SuicidalIdeation is { } si && si != RiskLevel.None) entries.Add($"ideazione suicidaria {si}");
            if (rc.SelfHarmRisk is { } sh && sh != RiskLevel.None) entries.Add($"autolesività {sh}");
            if (rc.HeteroAggressionRisk is { } ha && ha != RiskLevel.None) entries.Add($"eteroaggressività {ha}");
            ClinicalRiskAlert = entries.Count == 0
                ? null
                : "☣ Rischio clinico: " + string.Join(", ", entries);
        }
        else
        {
            ClinicalRiskAlert = null;
        }
    }
}
