/*
 * An editor for the clinical-risk component. It follows the same load, edit and build cycle as the
 * other component editors. It passes isCritical: true to the base constructor. Build returns a new
 * RischioClinico, or null when every field is empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class RischioClinicoEditorViewModel : ClinicalComponentEditor
{
    /// <summary>Scelte del campo a 4 livelli (ideazione / autolesionismo / etero-aggressività).</summary>
    public IReadOnlyList<RiskLevel?> RiskOptions { get; } =
        new RiskLevel?[] { null, RiskLevel.None, RiskLevel.Passive, RiskLevel.Active, RiskLevel.Imminent };

    public RischioClinicoEditorViewModel()
        : base(AnamnesisComponentCode.RischioClinico, "Rischio clinico", isCritical: true) { }

    /// <summary>
    /// A missing RischioClinico sets all five properties to null, which resets the editor.
    /// </summary>
    public override void LoadFrom(ClinicalComponents c)
    {
        SuicidalIdeation     = c.RischioClinico?.SuicidalIdeation;
        SelfHarmRisk         = c.RischioClinico?.SelfHarmRisk;
        HeteroAggressionRisk = c.RischioClinico?.HeteroAggressionRisk;
        SafetyPlan           = c.RischioClinico?.SafetyPlan;
        AssessmentNotes      = c.RischioClinico?.AssessmentNotes;
    }

    /// <summary>
    /// The risk levels are compared with null, not with RiskLevel.None. An explicit None on any one
    /// of them still produces a RischioClinico, even when every other field is empty.
    /// </summary>
    public override object? Build() =>
        SuicidalIdeation is null && SelfHarmRisk is null && HeteroAggressionRisk is null
        && Trim(SafetyPlan) is null && Trim(AssessmentNotes) is null
            ? (object?)null
            : new RischioClinico(SuicidalIdeation, SelfHarmRisk, HeteroAggressionRisk,
                                 Trim(SafetyPlan), Trim(AssessmentNotes));

    /// <summary>
    /// Null here matches the first, unset entry of RiskOptions, which is kept apart from
    /// RiskLevel.None.
    /// </summary>
    [ObservableProperty] private RiskLevel? _suicidalIdeation;
    [ObservableProperty] private RiskLevel? _selfHarmRisk;
    [ObservableProperty] private RiskLevel? _heteroAggressionRisk;
    [ObservableProperty] private string?    _safetyPlan;
    [ObservableProperty] private string?    _assessmentNotes;
}
