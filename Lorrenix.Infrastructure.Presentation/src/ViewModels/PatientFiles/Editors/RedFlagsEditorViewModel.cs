/*
 * Defines editors for the biomechanical assessment and the red flags component, plus a row
 * ViewModel with a single text field. Each editor's LoadFrom copies its slot of ClinicalComponents
 * into observable fields. Build turns those fields back into a domain record, trimming text and
 * splitting multiline text into lines, and returns null when nothing was entered. The toolkit
 * generates a public property for each [ObservableProperty] field, which is why these classes are
 * partial.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Collections.Generic;

using CommunityToolkit.Mvvm.ComponentModel;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

public sealed partial class ValutazioneBiomeccanicaEditorViewModel : ClinicalComponentEditor
{
    /// <summary>
    /// A null Dominance means not given, and Build counts it as empty.
    /// </summary>
    [ObservableProperty] private Handedness? _dominance;
    /// <summary>
    /// Holds one device per line; it is rebuilt from the stored list by JoinLines and split back
    /// into a list by SplitLines.
    /// </summary>
    [ObservableProperty] private string? _assistiveDevicesText;
    [ObservableProperty] private string? _recentEquipmentChanges;
    [ObservableProperty] private string? _mobilityNotes;

    public ValutazioneBiomeccanicaEditorViewModel()
        : base(AnamnesisComponentCode.ValutazioneBiomeccanica, "Valutazione biomeccanica")
    {
    }

    /// <summary>
    /// The leading null entry lets the UI return the selection to unset.
    /// </summary>
    public IReadOnlyList<Handedness?> DominanceOptions { get; } =
        [null, Handedness.RightHanded, Handedness.LeftHanded, Handedness.Ambidextrous];

    public override void LoadFrom(ClinicalComponents c)
    {
        // Every read uses ?., so a bundle without this component clears all fields and drops
        // values left over from an earlier load.
        this.Dominance = c.ValutazioneBiomeccanica?.Dominance;
        this.AssistiveDevicesText = JoinLines(c.ValutazioneBiomeccanica?.AssistiveDevices);
        this.RecentEquipmentChanges = c.ValutazioneBiomeccanica?.RecentEquipmentChanges;
        this.MobilityNotes = c.ValutazioneBiomeccanica?.MobilityNotes;
    }

    public override object? Build()
    {
        IReadOnlyList<string>? devices = SplitLines(this.AssistiveDevicesText);
        string? rec = Trim(this.RecentEquipmentChanges);
        string? notes = Trim(this.MobilityNotes);
        // If Dominance is null and the text fields are blank or only whitespace, Build returns
        // null and WriteTo clears the slot. Setting only Dominance creates a record whose other
        // three fields are null.
        return !this.Dominance.HasValue && devices is null && rec is null && notes is null
            ? null
            : new ValutazioneBiomeccanica(this.Dominance, devices, rec, notes);
    }
}

public sealed partial class RedFlagsEditorViewModel : ClinicalComponentEditor
{
    [ObservableProperty] private bool _unexplainedWeightLoss;
    [ObservableProperty] private bool _constantNightPain;
    [ObservableProperty] private bool _fever;
    [ObservableProperty] private bool _recentTraumaElderly;
    [ObservableProperty] private bool _prolongedCorticosteroidUse;
    [ObservableProperty] private string? _otherFlags;

    /// <summary>
    /// isCritical is true so the UI highlights this component.
    /// </summary>
    public RedFlagsEditorViewModel() : base(AnamnesisComponentCode.RedFlags, "Red flags", isCritical: true)
    {
    }

    public override void LoadFrom(ClinicalComponents c)
    {
        // The ?? false fallback shows a missing component as every box unchecked.
        this.UnexplainedWeightLoss = c.RedFlags?.UnexplainedWeightLoss ?? false;
        this.ConstantNightPain = c.RedFlags?.ConstantNightPain ?? false;
        this.Fever = c.RedFlags?.Fever ?? false;
        this.RecentTraumaElderly = c.RedFlags?.RecentTraumaElderly ?? false;
        this.ProlongedCorticosteroidUse = c.RedFlags?.ProlongedCorticosteroidUse ?? false;
        this.OtherFlags = c.RedFlags?.OtherFlags;
    }

    /// <summary>
    /// Returns null only when all five flags are false and OtherFlags is blank. For example, Fever
    /// checked with OtherFlags "  " builds RedFlags(false, false, true, false, false, null).
    /// </summary>
    public override object? Build()
        => !this.UnexplainedWeightLoss && !this.ConstantNightPain && !this.Fever && !this.RecentTraumaElderly
            && !this.ProlongedCorticosteroidUse && Trim(this.OtherFlags) is null
            ? null
            : new RedFlags(this.UnexplainedWeightLoss, this.ConstantNightPain, this.Fever, this.RecentTraumaElderly,
                this.ProlongedCorticosteroidUse, Trim(this.OtherFlags));
}

public sealed partial class LocomotorEpisodeRowViewModel : ObservableObject
{
    /// <summary>
    /// Only Description is observable here; the row has no Load or Build logic of its own.
    /// </summary>
    [ObservableProperty] private string? _description;
}
