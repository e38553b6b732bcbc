/*
 * Holds the red-flag checklist, five boolean flags and a free-text field, all backed by entries in
 * the Values bag. When a new typed component arrives, every flag is set to false and the text to
 * null under suppressed notifications. Values are then copied from the component only if it is a
 * RedFlags.
 */
using Lorrenix.Domain.PatientFiles.Components;
using Lorrenix.Domain.PatientFiles.Events;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class RedFlagsEditorViewModel : PatientFileSectionEditorBase
{
    public RedFlagsEditorViewModel() : base(
        "Red flags",
        caption: "Red flags",
        editCardTitle: "Red flags")
    {
    }

    /// <summary>
    /// The getter unboxes with a direct (bool) cast, so the entry under this key must hold a bool
    /// before it is read. OnTypedChanged writes false to every flag key before doing anything else.
    /// </summary>
    public bool UnexplainedWeightLoss { get => (bool)Values["unexplainedWeightLoss"]!; set => Values["unexplainedWeightLoss"] = value; }
    public bool ConstantNightPain { get => (bool)Values["constantNightPain"]!; set => Values["constantNightPain"] = value; }
    public bool Fever { get => (bool)Values["fever"]!; set => Values["fever"] = value; }
    public bool RecentTraumaElderly { get => (bool)Values["recentTraumaElderly"]!; set => Values["recentTraumaElderly"] = value; }
    public bool ProlongedCorticosteroidUse { get => (bool)Values["prolongedCorticosteroidUse"]!; set => Values["prolongedCorticosteroidUse"] = value; }
    public string? OtherFlags { get => Values["otherRedFlags"] as string; set => Values["otherRedFlags"] = value; }

    protected override void OnTypedChanged()
    {
        using var _ = SuppressValueChangeNotifications();
        UnexplainedWeightLoss = false;
        ConstantNightPain = false;
        Fever = false;
        RecentTraumaElderly = false;
        ProlongedCorticosteroidUse = false;
        OtherFlags = null;
        if (Typed is not PatientFileComponent.RedFlags redFlags) return;
        UnexplainedWeightLoss = redFlags.UnexplainedWeightLoss;
        ConstantNightPain = redFlags.ConstantNightPain;
        Fever = redFlags.Fever;
        RecentTraumaElderly = redFlags.RecentTraumaElderly;
        ProlongedCorticosteroidUse = redFlags.ProlongedCorticosteroidUse;
        OtherFlags = redFlags.OtherFlags;
    }
}
