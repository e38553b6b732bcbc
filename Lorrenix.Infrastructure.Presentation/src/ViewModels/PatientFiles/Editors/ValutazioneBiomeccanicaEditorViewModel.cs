/*
 * Edits a biomechanical evaluation made of a nullable handedness, chosen from a list that starts
 * with null, and three text fields, all stored in Values. OnTypedChanged clears them and then
 * copies from the component when Typed is a ValutazioneBiomeccanica, joining the assistive-device
 * list into multi-line text.
 */
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;
using System;
using System.Collections.Generic;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class ValutazioneBiomeccanicaEditorViewModel : PatientFileSectionEditorBase
{
    /// <summary>null offered first so the combo always allows clearing.</summary>
    public IReadOnlyList<Handedness?> DominanceOptions { get; } =
        ((Handedness?[])[null, .. Enum.GetValues<Handedness>()]);

    public ValutazioneBiomeccanicaEditorViewModel() : base(
        "Valutazione biomeccanica",
        caption: "Valutazione biomeccanica",
        editCardTitle: "Valutazione biomeccanica")
    {
    }

    /// <summary>
    /// Stored under "laterality". The "as Handedness?" read gives null for an empty or
    /// non-Handedness entry, which matches the null first entry of DominanceOptions.
    /// </summary>
    public Handedness? Dominance
    {
        get => Values["laterality"] as Handedness?;
        set => Values["laterality"] = value;
    }

    public string? AssistiveDevicesText { get => Values["usedAssistiveDevices"] as string; set => Values["usedAssistiveDevices"] = value; }
    public string? RecentEquipmentChanges { get => Values["recentChangesInEquipment"] as string; set => Values["recentChangesInEquipment"] = value; }
    public string? MobilityNotes { get => Values["mobilityEvaluation"] as string; set => Values["mobilityEvaluation"] = value; }

    protected override void OnTypedChanged()
    {
        using var _ = SuppressValueChangeNotifications();
        // Null is the same value as the first option, so without a component the combo shows a
        // cleared selection.
        Dominance = null;
        AssistiveDevicesText = null;
        RecentEquipmentChanges = null;
        MobilityNotes = null;
        if (Typed is not PatientFileComponent.ValutazioneBiomeccanica valutazione) return;
        Dominance = valutazione.Laterality;
        AssistiveDevicesText = DomainMapping.JoinLines(valutazione.UsedAssistiveDevices);
        RecentEquipmentChanges = valutazione.RecentChangesInEquipment;
        MobilityNotes = valutazione.MobilityEvaluation;
    }
}
