/*
 * Edits the lifestyle section, which covers nutrition, sleep, physical activity, smoking and
 * alcohol. LoadFrom copies each of the twelve fields of the stored record into an observable
 * property. Build creates a new record from the edited values, or returns null when all twelve are
 * empty. The smoking and alcohol flags each sit beside a free-text detail field. Flag and detail
 * are passed on independently, so the details are kept even when the flag is cleared.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>Tipizzato: stile di vita/igiene + attività fisica.</summary>
public sealed partial class StileDiVitaEditorViewModel : ClinicalComponentEditor
{
    public StileDiVitaEditorViewModel()
        : base(AnamnesisComponentCode.StileDiVita, "Stile di vita", false) { }

    [ObservableProperty] private string? _nutrition;
    [ObservableProperty] private string? _hydration;
    [ObservableProperty] private string? _bowelHabits;
    [ObservableProperty] private string? _diuresis;
    [ObservableProperty] private string? _sleepQuality;
    /// <summary>
    /// Nullable so that an unanswered value differs from 0, which counts as filled in Build.
    /// </summary>
    [ObservableProperty] private int? _sleepHours;
    [ObservableProperty] private string? _sleepPositions;
    [ObservableProperty] private string? _physicalActivity;
    /// <summary>
    /// Has three states. Null means unanswered, while false is an answer and on its own makes Build
    /// return a record.
    /// </summary>
    [ObservableProperty] private bool? _smoking;
    [ObservableProperty] private string? _smokingDetails;
    [ObservableProperty] private bool? _alcohol;
    [ObservableProperty] private string? _alcoholDetails;

    public override void LoadFrom(ClinicalComponents c)
    {
        // A missing record nulls every property, clearing values left from a previous load.
        Nutrition = c.StileDiVita?.Nutrition;
        Hydration = c.StileDiVita?.Hydration;
        BowelHabits = c.StileDiVita?.BowelHabits;
        Diuresis = c.StileDiVita?.Diuresis;
        SleepQuality = c.StileDiVita?.SleepQuality;
        SleepHours = c.StileDiVita?.SleepHours;
        SleepPositions = c.StileDiVita?.SleepPositions;
        PhysicalActivity = c.StileDiVita?.PhysicalActivity;
        Smoking = c.StileDiVita?.Smoking;
        SmokingDetails = c.StileDiVita?.SmokingDetails;
        Alcohol = c.StileDiVita?.Alcohol;
        AlcoholDetails = c.StileDiVita?.AlcoholDetails;
    }

    public override object? Build()
    {
        // Text counts as empty when Trim returns null, and typed values count as empty only when
        // null. For example, SleepHours = 0 with everything else blank still yields a record.
        if (Trim(Nutrition) is null && Trim(Hydration) is null && Trim(BowelHabits) is null
            && Trim(Diuresis) is null && Trim(SleepQuality) is null && SleepHours is null
            && Trim(SleepPositions) is null && Trim(PhysicalActivity) is null && Smoking is null
            && Trim(SmokingDetails) is null && Alcohol is null && Trim(AlcoholDetails) is null)
        {
            return null;
        }

        // Arguments follow the record constructor's positional order. A field added to StileDiVita
        // must go in at the matching position here, and also in the check above and in LoadFrom.
        return new StileDiVita(Trim(Nutrition), Trim(Hydration), Trim(BowelHabits), Trim(Diuresis),
            Trim(SleepQuality), SleepHours, Trim(SleepPositions), Trim(PhysicalActivity),
            Smoking, Trim(SmokingDetails), Alcohol, Trim(AlcoholDetails));
    }
}
