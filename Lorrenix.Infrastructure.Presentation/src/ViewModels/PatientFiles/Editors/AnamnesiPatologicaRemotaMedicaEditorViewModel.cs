/*
 * Edits the medical variant of the remote pathological history. LoadFrom turns the stored
 * collections into editable text: surgeries, traumas and chronic conditions go through helpers of
 * AnamnesiPatologicaRemotaEditorViewModel, and hospitalizations and transfusions are joined as
 * lines. Build applies the matching parse or split to each field and returns a new component, or
 * null when every part is empty.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles.Components;

/// <summary>Editor for <c>AnamnesiPatologicaRemota</c> in the medical domain.</summary>
[ExcludeFromCodeCoverage]
public sealed partial class AnamnesiPatologicaRemotaMedicaEditorViewModel : ClinicalComponentEditor
{
    public AnamnesiPatologicaRemotaMedicaEditorViewModel()
        : base(Domain.PatientFiles.AnamnesisComponentCode.AnamnesiPatologicaRemotaMedica, "Anamnesi patologica remota (medica)")
    {
    }

    [ObservableProperty] private string? _surgeriesText;
    [ObservableProperty] private string? _traumasText;
    [ObservableProperty] private string? _chronicText;
    [ObservableProperty] private string? _previousMedications;
    [ObservableProperty] private string? _childhoodInfections;
    [ObservableProperty] private string? _hospitalizationsText;
    [ObservableProperty] private string? _transfusionsText;

    public override void LoadFrom(Domain.PatientFiles.ClinicalComponents c)
    {
        var d = c.AnamnesiPatologicaRemotaMedica;
        // Each formatter here has a matching parser in Build, so the text shown must survive the
        // round trip.
        SurgeriesText = AnamnesiPatologicaRemotaEditorViewModel.FormatSurgeries(d?.Surgeries);
        TraumasText = AnamnesiPatologicaRemotaEditorViewModel.FormatTraumas(d?.Traumas);
        ChronicText = AnamnesiPatologicaRemotaEditorViewModel.FormatChronic(d?.ChronicConditions);
        PreviousMedications = d?.PreviousMedications;
        ChildhoodInfections = d?.ChildhoodInfections;
        // Hospitalizations and transfusions need no special format, only one entry per line.
        HospitalizationsText = JoinLines(d?.Hospitalizations);
        TransfusionsText = JoinLines(d?.Transfusions);
    }

    public override object? Build()
    {
        var surg = AnamnesiPatologicaRemotaEditorViewModel.ParseSurgeries(SurgeriesText);
        var trau = AnamnesiPatologicaRemotaEditorViewModel.ParseTraumas(TraumasText);
        var chr = AnamnesiPatologicaRemotaEditorViewModel.ParseChronic(ChronicText);
        var prev = Trim(PreviousMedications);
        var chil = Trim(ChildhoodInfections);
        // SplitLines is the inverse of JoinLines in LoadFrom, turning each line back into one
        // entry.
        var hosp = SplitLines(HospitalizationsText);
        var trans = SplitLines(TransfusionsText);

        // Returning null keeps an empty form from producing a component with no content.
        if (surg is null && trau is null && chr is null && prev is null && chil is null && hosp is null && trans is null)
            return null;

        // Arguments are positional, so their order must follow the record's constructor.
        return new AnamnesiPatologicaRemotaMedica(surg, trau, chr, prev, chil, hosp, trans);
    }
}
