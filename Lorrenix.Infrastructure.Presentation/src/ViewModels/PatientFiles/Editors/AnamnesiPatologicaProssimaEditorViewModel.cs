/*
 * Edits the present-illness section: three free-text fields plus a table of instrumental exams
 * with type, date and findings. LoadFrom copies the stored values into the properties and rows.
 * Build trims them and returns a component, or null when everything is empty. The table keeps at
 * least one row, and row edits re-raise HasContent. Two static helpers turn an exam list into
 * pipe-separated lines and parse such lines back. They do not touch instance state.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Anamnesi patologica prossima with an internal table of instrumental exams.
/// </summary>
public sealed partial class AnamnesiPatologicaProssimaEditorViewModel : ClinicalComponentEditor
{
    public AnamnesiPatologicaProssimaEditorViewModel()
        : base(AnamnesisComponentCode.AnamnesiPatologicaProssima, "Anamnesi patologica prossima", false)
    {
    }

    /// <summary>Exam rows; one blank row is always shown.</summary>
    public ObservableCollection<InstrumentalExamRowViewModel> Exams { get; } = new ObservableCollection<InstrumentalExamRowViewModel>();

    [ObservableProperty]
    private string? _progression;

    [ObservableProperty]
    private string? _treatmentsTried;

    [ObservableProperty]
    private string? _outcomes;

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents c)
    {
        // A missing section sets all three text fields to null.
        this.Progression = c.AnamnesiPatologicaProssima?.Progression;
        this.TreatmentsTried = c.AnamnesiPatologicaProssima?.TreatmentsTried;
        this.Outcomes = c.AnamnesiPatologicaProssima?.Outcomes;
        // Clearing first makes a reload replace the exam rows rather than append to them.
        this.Exams.Clear();
        foreach (InstrumentalExam exam in c.AnamnesiPatologicaProssima?.Exams ?? System.Array.Empty<InstrumentalExam>())
        {
            this.AddExamRow(exam);
        }

        if (this.Exams.Count == 0)
        {
            this.AddExamRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    [RelayCommand]
    private void AddExam()
    {
        this.AddExamRow();
    }

    [RelayCommand]
    private void RemoveExam(InstrumentalExamRowViewModel? row)
    {
        if (row is null)
        {
            return;
        }

        // After removing the last row, a blank one is added back, so the table is never empty.
        _ = this.Exams.Remove(row);
        if (this.Exams.Count == 0)
        {
            this.AddExamRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    /// <inheritdoc />
    public override object? Build()
    {
        string? progression = Trim(this.Progression);
        string? treatments = Trim(this.TreatmentsTried);
        string? outcomes = Trim(this.Outcomes);
        // The exam type is required. A row whose type is null after Trim is dropped even if it has
        // a date or findings, and the date is passed through unchanged.
        var exams = this.Exams
            .Where(e => Trim(e.Type) is not null)
            .Select(e => new InstrumentalExam(Trim(e.Type)!, e.Date, Trim(e.Findings)))
            .ToList();
        // Null is returned only when the three texts and the exam list are all empty. An empty
        // exam list becomes null inside the component.
        return progression is null && treatments is null && outcomes is null && exams.Count == 0
            ? null
            : new AnamnesiPatologicaProssima(progression, exams.Count == 0 ? null : exams, treatments, outcomes);
    }

    /// <summary>One line per exam; <c>type | date | findings</c>.</summary>
    internal static string? FormatExams(IReadOnlyList<InstrumentalExam>? items)
    {
        // Each exam gives one line, with the date as yyyy-MM-dd and the time part dropped. A
        // missing date or findings leaves an empty segment, so an exam "ECG" with neither gives
        // "ECG |  | ". A null or empty list gives null, not an empty string.
        return items is null || items.Count == 0
            ? null
            : string.Join('\n', items.Select(i => $"{i.Type} | {i.Date?.ToString("yyyy-MM-dd") ?? string.Empty} | {i.Findings ?? string.Empty}"));
    }

    /// <summary>Parses the exam lines back into values.</summary>
    internal static IReadOnlyList<InstrumentalExam>? ParseExams(string? text)
    {
        // Null text gives null lines, so the method returns null.
        IReadOnlyList<string>? lines = SplitLines(text);
        return lines?.Select(l =>
        {
            // The split stops at three parts, so a '|' inside the findings stays in the findings,
            // but a '|' in the type would end the type.
            var parts = l.Split('|', 3);
            // A date segment that TryParse rejects, including an empty one, becomes null instead
            // of throwing. A line with no '|' becomes an exam with only a type.
            return new InstrumentalExam(
                parts[0].Trim(),
                parts.Length > 1 && System.DateTimeOffset.TryParse(parts[1].Trim(), out System.DateTimeOffset d) ? d : null,
                parts.Length > 2 ? Trim(parts[2]) : null);
        }).ToList();
    }

    private void AddExamRow(InstrumentalExam? exam = null)
    {
        var row = new InstrumentalExamRowViewModel { Type = exam?.Type, Date = exam?.Date, Findings = exam?.Findings };
        // Row edits are forwarded as HasContent changes.
        row.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.HasContent));
        this.Exams.Add(row);
    }
}
