/*
 * Loads a typed remote-pathology component into seven string properties held in the Values bag.
 * With notifications suppressed, all seven are first set to null and then filled only when Typed
 * is an AnamnesiPatologicaRemota. Editing and saving go through the base class, since this section
 * adds no commands or collections of its own.
 */
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editor section for the "Anamnesi patologica medica remota" component. All
/// seven blocks of the form (surgeries, traumas, chronic pathologies, previous
/// therapies, childhood infections, hospitalisations, transfusions) are
/// plain text, handled through the shared <see cref="Values"/> bag.
/// </summary>
public sealed partial class AnamnesiPatologicaRemotaMedicaEditorViewModel : PatientFileSectionEditorBase
{
    public AnamnesiPatologicaRemotaMedicaEditorViewModel() : base(
        "Anamnesi — Patologica remota",
        caption: "Patologica remota",
        editCardTitle: "Anamnesi — Patologica remota")
    {
    }

    /// <summary>
    /// Each getter reads its key with an "as string" cast, so an entry holding something other than
    /// a string reads as null.
    /// </summary>
    public string? SurgeriesText { get => Values["surgeries"] as string; set => Values["surgeries"] = value; }
    public string? TraumasText { get => Values["traumaHistory"] as string; set => Values["traumaHistory"] = value; }
    public string? ChronicText { get => Values["chronicPathologies"] as string; set => Values["chronicPathologies"] = value; }
    public string? PreviousMedications { get => Values["previousMedications"] as string; set => Values["previousMedications"] = value; }
    public string? ChildhoodInfections { get => Values["childhoodInfections"] as string; set => Values["childhoodInfections"] = value; }
    public string? HospitalizationsText { get => Values["hospitalizations"] as string; set => Values["hospitalizations"] = value; }
    public string? TransfusionsText { get => Values["transfusions"] as string; set => Values["transfusions"] = value; }

    protected override void OnTypedChanged()
    {
        // Clearing before the type check means fields from an earlier component do not survive
        // when Typed is null or of another type.
        using var _ = SuppressValueChangeNotifications();
        SurgeriesText = null;
        TraumasText = null;
        ChronicText = null;
        PreviousMedications = null;
        ChildhoodInfections = null;
        HospitalizationsText = null;
        TransfusionsText = null;
        if (Typed is not PatientFileComponent.AnamnesiPatologicaRemota remota) return;
        // Surgeries is the only list among the seven and is joined into one multi-line string; the
        // other six are copied unchanged.
        SurgeriesText = DomainMapping.JoinLines(remota.Surgeries);
        TraumasText = remota.Traumas;
        ChronicText = remota.ChronicPathologies;
        PreviousMedications = remota.PreviousMedications;
        ChildhoodInfections = remota.ChildhoodInfections;
        HospitalizationsText = remota.Hospitalizations;
        TransfusionsText = remota.Transfusions;
    }
}
