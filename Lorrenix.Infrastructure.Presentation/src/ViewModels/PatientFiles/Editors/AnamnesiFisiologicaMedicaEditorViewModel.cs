/*
 * Edits the physiological-history section of a patient file: LoadFrom copies a domain
 * ClinicalComponents section into bindable text and number properties, and Build turns the edited
 * values back into an AnamnesiFisiologicaMedica record, or null when nothing was entered.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles.Components;

/// <summary>Editor for <c>AnamnesiFisiologica</c> in the medical domain.</summary>
[ExcludeFromCodeCoverage]
public sealed partial class AnamnesiFisiologicaMedicaEditorViewModel : ClinicalComponentEditor
{
    /// <summary>
    /// Passes the section code and its display label to the shared editor base.
    /// </summary>
    public AnamnesiFisiologicaMedicaEditorViewModel()
        : base(Domain.PatientFiles.AnamnesisComponentCode.AnamnesiFisiologicaMedica, "Anamnesi fisiologica (medica)")
    {
    }

    [ObservableProperty] private string? _perinatalData;
    [ObservableProperty] private string? _diet;
    [ObservableProperty] private string? _weightChanges;
    [ObservableProperty] private string? _physicalActivity;
    [ObservableProperty] private string? _sleepWakeRhythm;
    [ObservableProperty] private int? _cigarettesPerDay;
    /// <summary>
    /// Held as text so the user can type freely; Build converts it back to a decimal.
    /// </summary>
    [ObservableProperty] private string? _packYears;
    [ObservableProperty] private string? _alcoholQuantity;
    [ObservableProperty] private string? _drugUse;
    [ObservableProperty] private string? _bowelDiuresisHabits;
    [ObservableProperty] private string? _gynecologicalAndrologicalHistory;

    public override void LoadFrom(Domain.PatientFiles.ClinicalComponents c)
    {
        // When the section is absent, d is null and every property is reset to null, clearing any
        // earlier values.
        var d = c.AnamnesiFisiologicaMedica;
        PerinatalData = d?.PerinatalData;
        Diet = d?.Diet;
        WeightChanges = d?.WeightChanges;
        PhysicalActivity = d?.PhysicalActivity;
        SleepWakeRhythm = d?.SleepWakeRhythm;
        CigarettesPerDay = d?.CigarettesPerDay;
        PackYears = d?.PackYears?.ToString();
        AlcoholQuantity = d?.AlcoholQuantity;
        DrugUse = d?.DrugUse;
        BowelDiuresisHabits = d?.BowelDiuresisHabits;
        GynecologicalAndrologicalHistory = d?.GynecologicalAndrologicalHistory;
    }

    public override object? Build()
    {
        var per = Trim(PerinatalData);
        var die = Trim(Diet);
        var wei = Trim(WeightChanges);
        var phy = Trim(PhysicalActivity);
        var sle = Trim(SleepWakeRhythm);
        var ciga = CigarettesPerDay;
        // decimal.TryParse uses the current culture and fails on null or unparsable text, so input
        // such as "abc" becomes null rather than an error.
        decimal? pack = decimal.TryParse(Trim(PackYears), out var pk) ? pk : null;
        var alc = Trim(AlcoholQuantity);
        var drug = Trim(DrugUse);
        var bow = Trim(BowelDiuresisHabits);
        var gyn = Trim(GynecologicalAndrologicalHistory);

        // Return null when no field holds a value, so an untouched editor yields no section.
        if (per is null && die is null && wei is null && phy is null && sle is null &&
            ciga is null && pack is null && alc is null && drug is null && bow is null && gyn is null)
            return null;

        return new AnamnesiFisiologicaMedica(per, die, wei, phy, sle, ciga, pack, alc, drug, bow, gyn);
    }
}
