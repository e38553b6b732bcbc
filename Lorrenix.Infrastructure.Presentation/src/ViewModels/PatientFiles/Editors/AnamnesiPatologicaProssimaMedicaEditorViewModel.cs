/*
 * Edits the medical variant of the recent pathological history as seven bindable text fields.
 * LoadFrom fills the fields from a stored component, and Build turns them back into a new
 * component or null. The exam text is converted in both directions by helpers borrowed from
 * AnamnesiPatologicaProssimaEditorViewModel.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles.Components;

/// <summary>Editor for <c>AnamnesiPatologicaProssima</c> in medical domain.</summary>
[ExcludeFromCodeCoverage]
public sealed partial class AnamnesiPatologicaProssimaMedicaEditorViewModel : ClinicalComponentEditor
{
    public AnamnesiPatologicaProssimaMedicaEditorViewModel()
        : base(Domain.PatientFiles.AnamnesisComponentCode.AnamnesiPatologicaProssimaMedica, "Anamnesi patologica prossima (medica)")
    {
    }

    /// <summary>
    /// The toolkit's source generator turns each field into a public property with change
    /// notification, such as Progression.
    /// </summary>
    [ObservableProperty] private string? _progression;
    [ObservableProperty] private string? _examsText;
    [ObservableProperty] private string? _treatmentsTried;
    [ObservableProperty] private string? _outcomes;
    [ObservableProperty] private string? _correlationWithMeals;
    [ObservableProperty] private string? _correlationWithBreathing;
    [ObservableProperty] private string? _correlationWithEffort;

    /// <summary>
    /// If the component is absent, d is null and each null-conditional read passes null on.
    /// </summary>
    public override void LoadFrom(Domain.PatientFiles.ClinicalComponents c)
    {
        var d = c.AnamnesiPatologicaProssimaMedica;
        Progression = d?.Progression;
        ExamsText = AnamnesiPatologicaProssimaEditorViewModel.FormatExams(d?.Exams);
        TreatmentsTried = d?.TreatmentsTried;
        Outcomes = d?.Outcomes;
        CorrelationWithMeals = d?.CorrelationWithMeals;
        CorrelationWithBreathing = d?.CorrelationWithBreathing;
        CorrelationWithEffort = d?.CorrelationWithEffort;
    }

    public override object? Build()
    {
        var p = Trim(Progression);
        var e = AnamnesiPatologicaProssimaEditorViewModel.ParseExams(ExamsText);
        var t = Trim(TreatmentsTried);
        var o = Trim(Outcomes);
        var m = Trim(CorrelationWithMeals);
        var b = Trim(CorrelationWithBreathing);
        var f = Trim(CorrelationWithEffort);

        // When every value is null, no component is built, so nothing is stored for an untouched
        // form.
        if (p is null && e is null && t is null && o is null && m is null && b is null && f is null)
            return null;

        // Arguments are positional, so their order must match the record's constructor.
        return new AnamnesiPatologicaProssimaMedica(p, e, t, o, m, b, f);
    }
}
