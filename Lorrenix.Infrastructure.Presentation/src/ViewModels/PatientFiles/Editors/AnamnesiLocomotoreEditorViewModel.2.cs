/*
 * Loads a typed locomotor anamnesis component into four editable row collections plus a notes
 * field, and lets the user add and remove rows through generated relay commands. On save it
 * flattens every row into one list of strings, stores it under "textList" in the inherited Values
 * bag, and then lets the base class build the change event. OnTypedChanged and Reset both empty
 * all four collections, so rows never carry over from one component to the next.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editor section for the "Anamnesi patologica remota — Apparato locomotore"
/// component. Text/notes blocks flow through the inherited <see cref="Values"/>
/// bag; the polymorphic sub-collections (episodes, surgeries, traumas, exams)
/// are bound directly to their own ObservableCollections.
/// </summary>
public sealed partial class AnamnesiLocomotoreEditorViewModel : PatientFileSectionEditorBase
{
    /// <summary>
    /// The collections are get-only and filled in place, so bindings keep pointing at the same
    /// instances across reloads and resets.
    /// </summary>
    public ObservableCollection<LocomotorEpisodeRowViewModel> PreviousEpisodes { get; } = [];
    public ObservableCollection<SurgicalHistoryRowViewModel> OrthopedicSurgeries { get; } = [];
    public ObservableCollection<TraumaHistoryRowViewModel> TraumaHistory { get; } = [];
    public ObservableCollection<InstrumentalExamRowViewModel> RelatedExams { get; } = [];

    /// <summary>
    /// Stored in the Values bag under "postOpProtocolNotes" rather than in a collection, so it goes
    /// through the base class's value handling like any flat field.
    /// </summary>
    public string? PostOpProtocolNotes { get => Values["postOpProtocolNotes"] as string; set => Values["postOpProtocolNotes"] = value; }

    public AnamnesiLocomotoreEditorViewModel() : base(
        "Anamnesi — Apparato locomotore",
        caption: "Apparato locomotore",
        editCardTitle: "Anamnesi — Apparato locomotore")
    {
    }

    protected override void OnTypedChanged()
    {
        // Value notifications stay suppressed until the method returns. The collections are
        // cleared before the type check, so a null or different component leaves them empty
        // instead of showing stale rows.
        using var _ = SuppressValueChangeNotifications();
        PreviousEpisodes.Clear();
        OrthopedicSurgeries.Clear();
        TraumaHistory.Clear();
        RelatedExams.Clear();
        if (Typed is not PatientFileComponent.AnamnesiLocomotore locomotore) return;

        foreach (var episode in locomotore.PreviousEpisodes)
            PreviousEpisodes.Add(new LocomotorEpisodeRowViewModel { Description = episode });
        foreach (var surgery in locomotore.OrthopedicSurgeries)
            OrthopedicSurgeries.Add(new SurgicalHistoryRowViewModel
            {
                OperationName = surgery.OperationName,
                YearText = surgery.DateApproximate,
                Region = surgery.Region
            });
        foreach (var trauma in locomotore.TraumaHistory)
        {
            // The region is a nullable key/value pair and is rendered with its value first, e.g.
            // key "K" and value "V" become "V Lat. K"; no pair gives a null region.
            var region = trauma.Excerpt.Region;
            TraumaHistory.Add(new TraumaHistoryRowViewModel
            {
                MonthText = trauma.ApproximateDate,
                Description = trauma.Excerpt.Description,
                Region = region is null ? null : $"{region.Value.Value} Lat. {region.Value.Key}"
            });
        }
        // Detail takes ResultString and falls back to NumericResult only when ResultString is
        // null.
        foreach (var exam in locomotore.RelatedExams)
            RelatedExams.Add(new InstrumentalExamRowViewModel
            {
                Title = exam.Title,
                Detail = exam.ResultString ?? exam.NumericResult
            });
    }

    /// <summary>
    /// Flattens the episode/surgery/trauma/exam collections into a TextList
    /// value, then exports the rich typed fields.
    /// </summary>
    protected override IPatientFileEvent? BuildChangeEvent(DateTimeOffset occurredAt)
    {
        // A non-editable definition produces no event. Definition must already be set when this
        // runs, or this line throws.
        if (!Definition!.IsEditable) return null;

        // The order is fixed: episodes, then surgeries, traumas and exams. Positions in "textList"
        // follow that order and carry no type marker, and an episode with no description adds a
        // null entry.
        var values = new System.Collections.Generic.List<string?>();
        values.AddRange(PreviousEpisodes.Select(e => e.Description));
        values.AddRange(OrthopedicSurgeries.Select(FormatSurgery));
        values.AddRange(TraumaHistory.Select(FormatTrauma));
        values.AddRange(RelatedExams.Select(FormatExam));
        // The list is written before the base builder is called, so the flattened rows are already
        // in the bag when the event is built.
        Values["textList"] = values;

        return base.BuildChangeEvent(occurredAt);
    }

    // ----- commands -----

    [RelayCommand]
    private void AddPreviousEpisode() => PreviousEpisodes.Add(new LocomotorEpisodeRowViewModel());

    [RelayCommand]
    private void RemovePreviousEpisode(LocomotorEpisodeRowViewModel? row)
    {
        // A null argument is ignored, and removing a row that is not in the collection does
        // nothing.
        if (row is not null) PreviousEpisodes.Remove(row);
    }

    [RelayCommand]
    private void AddOrthopedicSurgery() => OrthopedicSurgeries.Add(new SurgicalHistoryRowViewModel());

    [RelayCommand]
    private void RemoveOrthopedicSurgery(SurgicalHistoryRowViewModel? row)
    {
        if (row is not null) OrthopedicSurgeries.Remove(row);
    }

    [RelayCommand]
    private void AddTrauma() => TraumaHistory.Add(new TraumaHistoryRowViewModel());

    [RelayCommand]
    private void RemoveTrauma(TraumaHistoryRowViewModel? row)
    {
        if (row is not null) TraumaHistory.Remove(row);
    }

    [RelayCommand]
    private void AddRelatedExam() => RelatedExams.Add(new InstrumentalExamRowViewModel());

    [RelayCommand]
    private void RemoveRelatedExam(InstrumentalExamRowViewModel? row)
    {
        if (row is not null) RelatedExams.Remove(row);
    }

    public override void Reset()
    {
        // The base class resets its own state first. The row collections live outside Values, so
        // they are cleared here separately.
        base.Reset();
        PreviousEpisodes.Clear();
        OrthopedicSurgeries.Clear();
        TraumaHistory.Clear();
        RelatedExams.Clear();
    }

    // ----- format helpers -----

    private static string FormatSurgery(SurgicalHistoryRowViewModel row)
    {
        // Joins the trimmed year and operation name with a space, then adds the region after " —
        // ". Year " 2019", name "Artroscopia" and region "ginocchio" give "2019 Artroscopia —
        // ginocchio". A region alone gives "ginocchio", and an all-blank row gives "".
        var parts = new System.Collections.Generic.List<string>();
        if (!string.IsNullOrWhiteSpace(row.YearText)) parts.Add(row.YearText.Trim());
        if (!string.IsNullOrWhiteSpace(row.OperationName)) parts.Add(row.OperationName.Trim());
        var prefix = string.Join(" ", parts);
        if (string.IsNullOrWhiteSpace(row.Region))
            return prefix;
        return string.IsNullOrEmpty(prefix) ? row.Region!.Trim() : $"{prefix} — {row.Region.Trim()}";
    }

    private static string? FormatTrauma(TraumaHistoryRowViewModel row)
    {
        var parts = new System.Collections.Generic.List<string>();
        if (!string.IsNullOrWhiteSpace(row.MonthText)) parts.Add(row.MonthText.Trim());
        // The description gets a "Trauma " prefix: month "03/2020" with description "distorsione"
        // and no region gives "03/2020 Trauma distorsione". The region is appended exactly as in
        // FormatSurgery.
        if (!string.IsNullOrWhiteSpace(row.Description)) parts.Add($"Trauma {row.Description.Trim()}");
        var prefix = string.Join(" ", parts);
        if (string.IsNullOrWhiteSpace(row.Region))
            return prefix;
        return string.IsNullOrEmpty(prefix) ? row.Region!.Trim() : $"{prefix} — {row.Region.Trim()}";
    }

    private static string? FormatExam(InstrumentalExamRowViewModel row)
    {
        // A non-blank detail gives "Title: Detail", e.g. "RX: negativo"; otherwise only the
        // trimmed title is returned.
        if (!string.IsNullOrWhiteSpace(row.Detail))
            return $"{row.Title.Trim()}: {row.Detail.Trim()}";
        return row.Title.Trim();
    }
}
