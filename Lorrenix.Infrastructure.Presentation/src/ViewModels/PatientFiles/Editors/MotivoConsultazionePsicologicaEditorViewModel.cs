/*
 * Holds the editable state for the reason for a psychological consultation. LoadFrom copies the
 * three text values out of ClinicalComponents into observable properties, leaving them null when
 * that component is absent. Build passes the edited values through the base Trim and turns them
 * back into a MotivoConsultazionePsicologica record or null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors
{
    public sealed partial class MotivoConsultazionePsicologicaEditorViewModel : ClinicalComponentEditor
    {
        [ObservableProperty] private string? _presentedProblem;
        [ObservableProperty] private string? _expectations;
        [ObservableProperty] private string? _triggerEvent;

        public MotivoConsultazionePsicologicaEditorViewModel() : base(AnamnesisComponentCode.MotivoConsultazionePsicologica, "Motivo della consultazione psicologica", false) { }

        public override void LoadFrom(ClinicalComponents c)
        {
            PresentedProblem = c.MotivoConsultazionePsicologica?.PresentedProblem;
            Expectations = c.MotivoConsultazionePsicologica?.Expectations;
            TriggerEvent = c.MotivoConsultazionePsicologica?.TriggerEvent;
        }

        public override object? Build()
        {
            var p = Trim(PresentedProblem);
            var e = Trim(Expectations);
            var tg = Trim(TriggerEvent);
            // Returns null when every field trims to null, so an untouched editor yields no
            // component. A single non-null field is enough to build the record, with the other two
            // kept as null.
            return p is null && e is null && tg is null ? null : new MotivoConsultazionePsicologica(p, e, tg);
        }
    }
}
