/*
 * Edits the locomotor anamnesis component of a patient's clinical record as four row lists
 * (previous episodes, orthopedic surgeries, trauma, related instrumental exams) plus a free-text
 * post-op protocol note. LoadFrom copies a ClinicalComponents snapshot into the row view models,
 * the Add/Remove commands change the lists from the UI, and Build turns the rows back into an
 * AnamnesiLocomotore value or null. Every row created here forwards its property changes as a
 * HasContent notification, so the base editor's content state follows edits made inside any row.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
///     Editor del componente <c>anamnesi_locomotore</c> (§4.7.20). Tre
///     catene dinamiche — episodi pregressi, interventi ortopedici,
///     trauma — più uno sottocampo separato per gli esami strumentali
///     correlati.
/// </summary>
public sealed partial class AnamnesiLocomotoreEditorViewModel : ClinicalComponentEditor
{
    public ObservableCollection<LocomotorEpisodeRowViewModel> PreviousEpisodes { get; } = [];

    public ObservableCollection<SurgicalHistoryRowViewModel> OrthopedicSurgeries { get; } = [];

    public ObservableCollection<TraumaHistoryRowViewModel> TraumaHistory { get; } = [];

    public ObservableCollection<InstrumentalExamRowViewModel> RelatedExams { get; } = [];

    [ObservableProperty] private string? _postOpProtocolNotes;

    public AnamnesiLocomotoreEditorViewModel()
       : base(AnamnesisComponentCode.AnamnesiLocomotore, "Anamnesi locomotore")
    {
    }

    /// <summary>
    /// Replaces all editor state with the values of c.AnamnesiLocomotore; a null component leaves
    /// every list with just one blank row and the notes null.
    /// </summary>
    public override void LoadFrom(ClinicalComponents c)
    {
        var component = c.AnamnesiLocomotore;

        PreviousEpisodes.Clear();
        // A missing list is read as empty, so the loop simply adds nothing.
        foreach (var description in component?.PreviousEpisodes ?? [])
            AddPreviousEpisodeRow(description);
        // Each list is padded to one blank row so the UI always has a row to type into; for
        // example, a component with zero exams still shows one empty exam row.
        if (PreviousEpisodes.Count == 0)
            AddPreviousEpisodeRow();

        OrthopedicSurgeries.Clear();
        foreach (var surgery in component?.OrthopedicSurgeries ?? [])
            AddOrthopedicSurgeryRow(surgery);
        if (OrthopedicSurgeries.Count == 0)
            AddOrthopedicSurgeryRow();

        TraumaHistory.Clear();
        foreach (var trauma in component?.TraumaHistory ?? [])
            AddTraumaRow(trauma);
        if (TraumaHistory.Count == 0)
            AddTraumaRow();

        RelatedExams.Clear();
        foreach (var exam in component?.RelatedExams ?? [])
            AddRelatedExamRow(exam);
        if (RelatedExams.Count == 0)
            AddRelatedExamRow();

        PostOpProtocolNotes = component?.PostOpProtocolNotes;

        // Raised once at the end because the collection changes above do not themselves signal
        // HasContent.
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddPreviousEpisode() => AddPreviousEpisodeRow();

    [RelayCommand]
    private void RemovePreviousEpisode(LocomotorEpisodeRowViewModel? row)
    {
        if (row is null)
            return;
        PreviousEpisodes.Remove(row);
        // Removing the last row puts a fresh blank row back, keeping the same at-least-one-row
        // rule that LoadFrom sets up.
        if (PreviousEpisodes.Count == 0)
            AddPreviousEpisodeRow();
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddOrthopedicSurgery() => AddOrthopedicSurgeryRow();

    [RelayCommand]
    private void RemoveOrthopedicSurgery(SurgicalHistoryRowViewModel? row)
    {
        if (row is null)
            return;
        OrthopedicSurgeries.Remove(row);
        if (OrthopedicSurgeries.Count == 0)
            AddOrthopedicSurgeryRow();
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddTrauma() => AddTraumaRow();

    [RelayCommand]
    private void RemoveTrauma(TraumaHistoryRowViewModel? row)
    {
        if (row is null)
            return;
        TraumaHistory.Remove(row);
        if (TraumaHistory.Count == 0)
            AddTraumaRow();
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddRelatedExam() => AddRelatedExamRow();

    [RelayCommand]
    private void RemoveRelatedExam(InstrumentalExamRowViewModel? row)
    {
        if (row is null)
            return;
        RelatedExams.Remove(row);
        if (RelatedExams.Count == 0)
            AddRelatedExamRow();
        OnPropertyChanged(nameof(HasContent));
    }

    /// <summary>
    /// Rows whose key field (description or type) gives null from Trim are dropped, so the blank
    /// padding rows never reach the built component.
    /// </summary>
    public override object? Build()
    {
        var previous = PreviousEpisodes
           .Select(e => Trim(e.Description))
           .Where(e => e is not null)
           .Select(e => e!)
           .ToList();

        // Only a non-null trimmed Type keeps a surgery row; Date and Complications are then
        // carried over even if empty, so a row with only a date is discarded.
        var surgeries = OrthopedicSurgeries
           .Where(s => Trim(s.Type) is not null)
           .Select(s => new SurgicalHistoryItem(Trim(s.Type)!, s.Date, Trim(s.Complications)))
           .ToList();

        var trauma = TraumaHistory
           .Where(t => Trim(t.Description) is not null)
           .Select(t => new TraumaHistoryItem(Trim(t.Description)!, t.Date, Trim(t.Mechanism)))
           .ToList();

        var exams = RelatedExams
           .Where(e => Trim(e.Type) is not null)
           .Select(e => new InstrumentalExam(Trim(e.Type)!, e.Date, Trim(e.Findings)))
           .ToList();

        var notes = Trim(PostOpProtocolNotes);
        // With nothing left in any list and no notes, null is returned instead of an empty
        // component.
        if (previous.Count == 0 && surgeries.Count == 0 && trauma.Count == 0 && exams.Count == 0 && notes is null)
            return null;

        // Empty lists are passed as null rather than as empty collections, so an absent section
        // and an empty one look the same in the result.
        return new AnamnesiLocomotore(
            previous.Count == 0 ? null : previous,
            surgeries.Count == 0 ? null : surgeries,
            trauma.Count == 0 ? null : trauma,
            exams.Count == 0 ? null : exams,
            notes);
    }

    private void AddPreviousEpisodeRow(string? description = null)
    {
        var row = new LocomotorEpisodeRowViewModel { Description = description };
        // The handler is how edits inside a row reach HasContent; each of the four Add*Row helpers
        // attaches one.
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        PreviousEpisodes.Add(row);
    }

    /// <summary>
    /// A null surgery gives a blank row; otherwise the row's fields are copied from the stored
    /// item, and the three helpers below work the same way.
    /// </summary>
    private void AddOrthopedicSurgeryRow(SurgicalHistoryItem? surgery = null)
    {
        var row = new SurgicalHistoryRowViewModel
        {
            Type = surgery?.Type,
            Date = surgery?.Date,
            Complications = surgery?.Complications,
        };
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        OrthopedicSurgeries.Add(row);
    }

    private void AddTraumaRow(TraumaHistoryItem? trauma = null)
    {
        var row = new TraumaHistoryRowViewModel
        {
            Description = trauma?.Description,
            Date = trauma?.Date,
            Mechanism = trauma?.Mechanism,
        };
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        TraumaHistory.Add(row);
    }

    private void AddRelatedExamRow(InstrumentalExam? exam = null)
    {
        var row = new InstrumentalExamRowViewModel
        {
            Type = exam?.Type,
            Date = exam?.Date,
            Findings = exam?.Findings,
        };
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        RelatedExams.Add(row);
    }
}
