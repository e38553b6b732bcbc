/*
 * Backs an editor for remote pathological history: surgeries, traumas and chronic conditions as
 * three editable row lists, plus a free-text previous-medications field. LoadFrom copies a
 * ClinicalComponents snapshot into row view models, and Build turns the rows back into an
 * AnamnesiPatologicaRemota, or into null when nothing was entered. Each row is wired so that any
 * edit to it raises a HasContent change on the editor. The static Format and Parse helpers turn
 * each item list into pipe-separated text lines, one per item, and read such text back.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class AnamnesiPatologicaRemotaEditorViewModel : ClinicalComponentEditor
{
    /// <summary>
    /// Build trims this value, and a non-blank value on its own is enough for Build to return a
    /// record.
    /// </summary>
    [ObservableProperty]
    private string? _previousMedications;

    /// <summary>
    /// LoadFrom and the Remove commands keep each collection at one row or more, so the editor
    /// always shows a blank entry row.
    /// </summary>
    public ObservableCollection<SurgicalHistoryRowViewModel> Surgeries { get; } = [];
    public ObservableCollection<TraumaHistoryRowViewModel> Traumas { get; } = [];
    public ObservableCollection<ChronicConditionRowViewModel> ChronicConditions { get; } = [];

    public AnamnesiPatologicaRemotaEditorViewModel()
        : base(AnamnesisComponentCode.AnamnesiPatologicaRemota, "Anamnesi patologica remota", false)
    {
    }

    /// <summary>
    /// A missing section leaves every loop empty, so each list gets one blank row. Adding rows does
    /// not raise HasContent, which is why the explicit notification closes the method.
    /// </summary>
    public override void LoadFrom(ClinicalComponents c)
    {
        PreviousMedications = c.AnamnesiPatologicaRemota?.PreviousMedications;

        Surgeries.Clear();
        foreach (var s in c.AnamnesiPatologicaRemota?.Surgeries ?? [])
            AddSurgeryRow(s);
        if (Surgeries.Count == 0) AddSurgeryRow(null);

        Traumas.Clear();
        foreach (var t in c.AnamnesiPatologicaRemota?.Traumas ?? [])
            AddTraumaRow(t);
        if (Traumas.Count == 0) AddTraumaRow(null);

        ChronicConditions.Clear();
        foreach (var ch in c.AnamnesiPatologicaRemota?.ChronicConditions ?? [])
            AddChronicRow(ch);
        if (ChronicConditions.Count == 0) AddChronicRow(null);

        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddSurgery()
    {
        AddSurgeryRow();
    }

    [RelayCommand]
    private void RemoveSurgery(SurgicalHistoryRowViewModel row)
    {
        // A null command parameter is ignored.
        if (row == null)
            return;
        Surgeries.Remove(row);
        // Removing the last row puts a fresh blank row in its place.
        if (Surgeries.Count == 0)
            AddSurgeryRow();
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddTrauma()
    {
        AddTraumaRow();
    }

    [RelayCommand]
    private void RemoveTrauma(TraumaHistoryRowViewModel row)
    {
        if (row == null)
            return;
        Traumas.Remove(row);
        if (Traumas.Count == 0)
            AddTraumaRow();
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddChronicCondition()
    {
        AddChronicRow();
    }

    [RelayCommand]
    private void RemoveChronicCondition(ChronicConditionRowViewModel row)
    {
        if (row == null)
            return;
        ChronicConditions.Remove(row);
        if (ChronicConditions.Count == 0)
            AddChronicRow();
        OnPropertyChanged(nameof(HasContent));
    }

    /// <summary>
    /// Rows are kept only when their main field (Type, Description or Name) still gives a non-null
    /// value after Trim; the other fields are trimmed but may end up null.
    /// </summary>
    public override object? Build()
    {
        var surgeries = Surgeries
            .Where(s => Trim(s.Type) != null)
            .Select(s => new SurgicalHistoryItem(
                Trim(s.Type!)!,
                s.Date,
                Trim(s.Complications),
                false))
            .ToList();

        var traumas = Traumas
            .Where(t => Trim(t.Description) != null)
            .Select(t => new TraumaHistoryItem(
                Trim(t.Description!)!,
                t.Date,
                Trim(t.Mechanism)))
            .ToList();

        var chronic = ChronicConditions
            .Where(c => Trim(c.Name) != null)
            .Select(c => new ChronicCondition(
                Trim(c.Name!)!,
                c.DiagnosisDate,
                Trim(c.Notes)))
            .ToList();

        var previousMeds = Trim(PreviousMedications);

        // With no rows kept and no medications text there is nothing to store, so the result is
        // null.
        if (surgeries.Count == 0 && traumas.Count == 0 && chronic.Count == 0 && previousMeds == null)
            return null;

        // Empty lists are passed as null rather than as empty collections.
        return new AnamnesiPatologicaRemota(
            surgeries.Count > 0 ? surgeries : null,
            traumas.Count > 0 ? traumas : null,
            chronic.Count > 0 ? chronic : null,
            previousMeds);
    }

    /// <summary>
    /// An item becomes "Type | yyyy-MM-dd | Complications", with a missing date or complications
    /// written as an empty segment; items are joined with '\n'.
    /// </summary>
    internal static string? FormatSurgeries(IReadOnlyList<SurgicalHistoryItem>? items)
    {
        if (items is not { Count: > 0 })
            return null;
        return string.Join('\n',
            items.Select(i => $"{i.Type} | {i.Date?.ToString("yyyy-MM-dd") ?? ""} | {i.Complications ?? ""}"));
    }

    internal static IReadOnlyList<SurgicalHistoryItem>? ParseSurgeries(string? text)
    {
        var lines = SplitLines(text);
        if (lines is null)
            return null;
        return lines.Select(l =>
        {
            // The limit of 3 keeps any later '|' inside the third field, so "A | 2010-05-01 | x |
            // y" gives complications "x | y".
            var p = l.Split('|', 3);
            // An empty or unparseable date segment, as produced by FormatSurgeries for a null
            // date, becomes a null date instead of failing the line.
            var date = p.Length > 1 && DateTimeOffset.TryParse(p[1].Trim(), out var d) ? (DateTimeOffset?)d : null;
            // The first segment is only trimmed, not checked, and the last constructor argument is
            // always false here.
            return new SurgicalHistoryItem(p[0].Trim(), date, p.Length > 2 ? Trim(p[2]) : null, false);
        }).ToList();
    }

    internal static string? FormatTraumas(IReadOnlyList<TraumaHistoryItem>? items)
    {
        if (items is not { Count: > 0 })
            return null;
        return string.Join('\n',
            items.Select(i => $"{i.Description} | {i.Date?.ToString("yyyy-MM-dd") ?? ""} | {i.Mechanism ?? ""}"));
    }

    /// <summary>
    /// Reads the same three-segment layout as ParseSurgeries, mapping the segments to description,
    /// date and mechanism.
    /// </summary>
    internal static IReadOnlyList<TraumaHistoryItem>? ParseTraumas(string? text)
    {
        var lines = SplitLines(text);
        if (lines is null)
            return null;
        return lines.Select(l =>
        {
            var p = l.Split('|', 3);
            var date = p.Length > 1 && DateTimeOffset.TryParse(p[1].Trim(), out var d) ? (DateTimeOffset?)d : null;
            return new TraumaHistoryItem(p[0].Trim(), date, p.Length > 2 ? Trim(p[2]) : null);
        }).ToList();
    }

    internal static string? FormatChronic(IReadOnlyList<ChronicCondition>? items)
    {
        if (items is not { Count: > 0 })
            return null;
        return string.Join('\n',
            items.Select(i => $"{i.Name} | {i.DiagnosisDate?.ToString("yyyy-MM-dd") ?? ""} | {i.Notes ?? ""}"));
    }

    /// <summary>
    /// Reads the same three-segment layout, mapping the segments to name, diagnosis date and notes.
    /// </summary>
    internal static IReadOnlyList<ChronicCondition>? ParseChronic(string? text)
    {
        var lines = SplitLines(text);
        if (lines is null)
            return null;
        return lines.Select(l =>
        {
            var p = l.Split('|', 3);
            var date = p.Length > 1 && DateTimeOffset.TryParse(p[1].Trim(), out var d) ? (DateTimeOffset?)d : null;
            return new ChronicCondition(p[0].Trim(), date, p.Length > 2 ? Trim(p[2]) : null);
        }).ToList();
    }

    /// <summary>
    /// A null item gives an all-empty row; rows from LoadFrom copy the stored values.
    /// </summary>
    private void AddSurgeryRow(SurgicalHistoryItem? surgery = null)
    {
        var row = new SurgicalHistoryRowViewModel
        {
            Type = surgery?.Type,
            Date = surgery?.Date,
            Complications = surgery?.Complications
        };
        // Any property edit on the row changes whether the editor has content, so the change is
        // forwarded as a HasContent notification.
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        Surgeries.Add(row);
    }

    private void AddTraumaRow(TraumaHistoryItem? trauma = null)
    {
        var row = new TraumaHistoryRowViewModel
        {
            Description = trauma?.Description,
            Date = trauma?.Date,
            Mechanism = trauma?.Mechanism
        };
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        Traumas.Add(row);
    }

    private void AddChronicRow(ChronicCondition? chronic = null)
    {
        var row = new ChronicConditionRowViewModel
        {
            Name = chronic?.Name,
            DiagnosisDate = chronic?.DiagnosisDate,
            Notes = chronic?.Notes
        };
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        ChronicConditions.Add(row);
    }
}
