/*
 * Edits the family-history section: a table of relatives, hereditary diseases entered as
 * multi-line text, and notes. The genogram reference is not a separate domain field. LoadFrom
 * strips it from the first line of Notes, and Build packs it back there behind a fixed prefix. The
 * two methods must agree on that format. The table keeps at least one row, and every row edit
 * re-raises HasContent.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Anamnesi familiare: relatives table plus hereditary free-text. The genogram
/// attachment link rides on the component payload as one notes-prefixed line.
/// </summary>
public sealed partial class AnamnesiFamiliareEditorViewModel : ClinicalComponentEditor
{
    /// <summary>
    /// This marker must start the stored notes for their first line to be read as a genogram
    /// reference. LoadFrom and Build depend on the same text.
    /// </summary>
    private const string GenogrammaPrefix = "[GENOGRAMMA]";

    public AnamnesiFamiliareEditorViewModel()
        : base(AnamnesisComponentCode.AnamnesiFamiliare, "Anamnesi familiare", false)
    {
    }

    /// <summary>Relative rows; one blank row is always shown.</summary>
    public ObservableCollection<RelativeHealthRowViewModel> Relatives { get; } = new ObservableCollection<RelativeHealthRowViewModel>();

    [ObservableProperty]
    private string? _hereditaryText;

    [ObservableProperty]
    private string? _genogrammaReference;

    [ObservableProperty]
    private string? _notes;

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents c)
    {
        this.Relatives.Clear();
        foreach (RelativeHealth relative in c.AnamnesiFamiliare?.Relatives ?? System.Array.Empty<RelativeHealth>())
        {
            this.AddRelativeRow(relative);
        }

        if (this.Relatives.Count == 0)
        {
            this.AddRelativeRow();
        }

        // The hereditary list is shown as one text block and is split back into a list by
        // SplitLines in Build.
        this.HereditaryText = JoinLines(c.AnamnesiFamiliare?.HereditaryDiseases);
        string? notes = Trim(c.AnamnesiFamiliare?.Notes);
        // The check is ordinal and runs on the Trim result, so the prefix has to be the very first
        // text.
        if (notes is not null && notes.StartsWith(GenogrammaPrefix, System.StringComparison.Ordinal))
        {
            // Only the first newline splits, so the notes body can keep its own line breaks. For
            // example, "[GENOGRAMMA] ref-1\nline a\nline b" gives reference "ref-1" and notes
            // "line a\nline b".
            string[] parts = notes.Split('\n', 2);
            // Replace removes every occurrence of the prefix in that first line, not only the
            // leading one.
            this.GenogrammaReference = parts[0].Replace(GenogrammaPrefix, string.Empty, System.StringComparison.Ordinal).Trim();
            // Notes made of just the prefix line leave Notes null.
            this.Notes = parts.Length > 1 ? Trim(parts[1]) : null;
        }
        else
        {
            this.GenogrammaReference = null;
            this.Notes = notes;
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    [RelayCommand]
    private void AddRelative()
    {
        this.AddRelativeRow();
    }

    [RelayCommand]
    private void RemoveRelative(RelativeHealthRowViewModel? row)
    {
        if (row is null)
        {
            return;
        }

        _ = this.Relatives.Remove(row);
        if (this.Relatives.Count == 0)
        {
            this.AddRelativeRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    /// <inheritdoc />
    public override object? Build()
    {
        // Rows whose relationship is null after Trim are dropped, along with any status or cause
        // of death typed in them.
        var relatives = this.Relatives
            .Where(r => Trim(r.Relationship) is not null)
            .Select(r => new RelativeHealth(Trim(r.Relationship)!, Trim(r.HealthStatus), Trim(r.CauseOfDeath)))
            .ToList();
        IReadOnlyList<string>? hereditary = SplitLines(this.HereditaryText);
        string? genogram = Trim(this.GenogrammaReference);
        string? noteText = Trim(this.Notes);
        // The three cases are: no genogram keeps the notes as they are; a genogram alone gives
        // "[GENOGRAMMA] ref-1"; both give the prefix line, a newline, then the notes. Each form
        // loads back the same way in LoadFrom.
        string? notes = genogram is null ? noteText : noteText is null ? GenogrammaPrefix + " " + genogram : $"{GenogrammaPrefix} {genogram}\n{noteText}";
        // The component is null only when relatives, hereditary diseases and notes are all empty.
        // An empty relatives list is stored as null.
        return relatives.Count == 0 && hereditary is null && notes is null
            ? null
            : new AnamnesiFamiliare(relatives.Count == 0 ? null : relatives, hereditary, notes);
    }

    private void AddRelativeRow(RelativeHealth? relative = null)
    {
        var row = new RelativeHealthRowViewModel
        {
            Relationship = relative?.Relationship,
            HealthStatus = relative?.HealthStatus,
            CauseOfDeath = relative?.CauseOfDeath,
        };
        // Forwarding row changes keeps HasContent current while cells are edited.
        row.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.HasContent));
        this.Relatives.Add(row);
    }
}
