/*
 * Maps a typed recent-pathology component onto five string properties backed by the Values bag.
 * The section has no collections or commands, so saving relies entirely on the base class. On each
 * new component all five fields are cleared, then filled only when the component has the matching
 * type.
 */
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editor section for the "Anamnesi patologica prossima" component. Every
/// block is flat text and flows through the inherited <see cref="Values"/>
/// bag; the component has no repeatable sub-collections.
/// </summary>
public sealed partial class AnamnesiPatologicaProssimaMedicaEditorViewModel : PatientFileSectionEditorBase
{
    public AnamnesiPatologicaProssimaMedicaEditorViewModel() : base(
        "Anamnesi — Patologica prossima",
        caption: "Patologica prossima",
        editCardTitle: "Anamnesi — Patologica prossima")
    {
    }

    /// <summary>
    /// Property names differ from their bag keys: Progression is stored as "complaint", ExamsText
    /// as "painExacerbations", and so on. The base class sees only the keys.
    /// </summary>
    public string? Progression { get => Values["complaint"] as string; set => Values["complaint"] = value; }
    public string? ExamsText { get => Values["painExacerbations"] as string; set => Values["painExacerbations"] = value; }
    public string? TreatmentsTried { get => Values["alleviatingFactors"] as string; set => Values["alleviatingFactors"] = value; }
    public string? Outcomes { get => Values["circadianRhythm"] as string; set => Values["circadianRhythm"] = value; }
    public string? CorrelationWithMeals { get => Values["mealCorrelation"] as string; set => Values["mealCorrelation"] = value; }

    protected override void OnTypedChanged()
    {
        using var _ = SuppressValueChangeNotifications();
        Progression = null;
        ExamsText = null;
        TreatmentsTried = null;
        Outcomes = null;
        CorrelationWithMeals = null;
        if (Typed is not PatientFileComponent.AnamnesiPatologicaProssima prossima) return;
        Progression = prossima.Progression;
        // The exam list is collapsed into one multi-line string by DomainMapping.JoinLines; the
        // other four fields are copied as they are.
        ExamsText = DomainMapping.JoinLines(prossima.Exams);
        TreatmentsTried = prossima.TreatmentsTried;
        Outcomes = prossima.Outcomes;
        CorrelationWithMeals = prossima.CorrelationWithMeals;
    }
}
