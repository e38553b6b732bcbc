/*
 * Edits the occupational anamnesis section. LoadFrom fills observable properties from the stored
 * record and turns the risk-factor list into one text block through JoinLines. Build reverses that
 * step, splitting the text back into a list with SplitLines. Each value is normalised once into a
 * local before the emptiness check, so the check and the new record see the same values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>Tipizzato: anamnesi lavorativa.</summary>
public sealed partial class AnamnesiLavorativaEditorViewModel : ClinicalComponentEditor
{
    public AnamnesiLavorativaEditorViewModel()
        : base(AnamnesisComponentCode.AnamnesiLavorativa, "Anamnesi lavorativa", false) { }

    [ObservableProperty] private string? _currentOccupation;
    [ObservableProperty] private string? _previousOccupations;
    /// <summary>Una voce per riga.</summary>
    [ObservableProperty] private string? _riskFactorsText;
    [ObservableProperty] private string? _recentChanges;
    [ObservableProperty] private string? _environmentalRisks;

    public override void LoadFrom(ClinicalComponents c)
    {
        CurrentOccupation = c.AnamnesiLavorativa?.CurrentOccupation;
        PreviousOccupations = c.AnamnesiLavorativa?.PreviousOccupations;
        // JoinLines receives null when there is no record. Its output is what SplitLines parses in
        // Build, so the two must stay in step for a load and rebuild to give back the same list.
        RiskFactorsText = JoinLines(c.AnamnesiLavorativa?.RiskFactors);
        RecentChanges = c.AnamnesiLavorativa?.RecentChanges;
        EnvironmentalRisks = c.AnamnesiLavorativa?.EnvironmentalRisks;
    }

    public override object? Build()
    {
        var occupation = Trim(CurrentOccupation);
        var previous = Trim(PreviousOccupations);
        // The check below treats a null list from SplitLines as having no risk factors.
        var risks = SplitLines(RiskFactorsText);
        var changes = Trim(RecentChanges);
        var environmental = Trim(EnvironmentalRisks);
        // A record is built as soon as any one of the five normalised values is not null.
        if (occupation is null && previous is null && risks is null && changes is null && environmental is null)
        {
            return null;
        }

        return new AnamnesiLavorativa(occupation, previous, risks, changes, environmental);
    }
}
