/*
 * Each class is an editor view model for one clinical component of a patient file. LoadFrom copies
 * the matching section of a ClinicalComponents into bindable string properties, and Build turns
 * the edited strings back into a new domain record. Build passes every value through the base Trim
 * helper and returns null when all results are null, so an untouched or cleared editor yields no
 * component. List-valued data is edited as text with one entry per line. Build reads only the
 * current property values, so whatever LoadFrom last copied in, plus any edits, is what gets
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editor di <see cref="StoriaProblemaPsicologico"/> — 7 campi testuali.
/// </summary>
public sealed partial class StoriaProblemaPsicologicoEditorViewModel()
    : ClinicalComponentEditor(AnamnesisComponentCode.StoriaProblemaPsicologico,
        "Storia del problema psicologico")
{
    /// <summary>
    /// The ObservableProperty attribute generates public properties (Onset, SocialImpact and so on)
    /// that raise change notifications; the code below always goes through those properties and
    /// never through the backing fields.
    /// </summary>
    [ObservableProperty] private string? _onset;
    [ObservableProperty] private string? _frequencyIntensityDuration;
    [ObservableProperty] private string? _workSchoolImpact;
    [ObservableProperty] private string? _socialImpact;
    [ObservableProperty] private string? _affectiveImpact;
    [ObservableProperty] private string? _familyImpact;
    [ObservableProperty] private string? _previousAttempts;

    public override void LoadFrom(ClinicalComponents c)
    {
        // When the component is absent, v is null and every property is reset to null, so reusing
        // the editor for another file leaves nothing behind.
        StoriaProblemaPsicologico? v = c.StoriaProblemaPsicologico;
        Onset = v?.Onset;
        FrequencyIntensityDuration = v?.FrequencyIntensityDuration;
        WorkSchoolImpact = v?.WorkSchoolImpact;
        SocialImpact = v?.SocialImpact;
        AffectiveImpact = v?.AffectiveImpact;
        FamilyImpact = v?.FamilyImpact;
        PreviousAttempts = v?.PreviousAttempts;
    }

    public override object? Build()
    {
        var onset = Trim(Onset);
        var frequency = Trim(FrequencyIntensityDuration);
        var work = Trim(WorkSchoolImpact);
        var social = Trim(SocialImpact);
        var affective = Trim(AffectiveImpact);
        var family = Trim(FamilyImpact);
        var previous = Trim(PreviousAttempts);
        // All seven must be null to return null; a single filled field is enough for the record to
        // be built with the others left null.
        if (onset is null && frequency is null && work is null && social is null
            && affective is null && family is null && previous is null) return null;
        return new StoriaProblemaPsicologico(onset, frequency, work, social, affective, family, previous);
    }
}

/// <summary>
/// Editor di <see cref="StoriaPersonaleSviluppo"/> — 6 campi testuali.
/// </summary>
public sealed partial class StoriaPersonaleSviluppoEditorViewModel()
    : ClinicalComponentEditor(AnamnesisComponentCode.StoriaPersonaleSviluppo,
        "Storia personale e di sviluppo")
{
    [ObservableProperty] private string? _childhoodAdolescence;
    [ObservableProperty] private string? _education;
    [ObservableProperty] private string? _career;
    [ObservableProperty] private string? _affectiveLife;
    [ObservableProperty] private string? _familyOfOrigin;
    [ObservableProperty] private string? _currentFamily;
    /// <summary>
    /// This is a plain field with no notifications, so the view cannot bind to it; it holds the
    /// loaded value only so that Build can pass it on.
    /// </summary>
    private string? _genogramJson;

    public override void LoadFrom(ClinicalComponents c)
    {
        StoriaPersonaleSviluppo? v = c.StoriaPersonaleSviluppo;
        _genogramJson = v?.GenogramJson;
        ChildhoodAdolescence = v?.ChildhoodAdolescence;
        Education = v?.Education;
        Career = v?.Career;
        AffectiveLife = v?.AffectiveLife;
        FamilyOfOrigin = v?.FamilyOfOrigin;
        CurrentFamily = v?.CurrentFamily;
    }

    public override object? Build()
    {
        var childhood = Trim(ChildhoodAdolescence);
        var education = Trim(Education);
        var career = Trim(Career);
        var affective = Trim(AffectiveLife);
        var origin = Trim(FamilyOfOrigin);
        var family = Trim(CurrentFamily);
        // Because the genogram joins this check, a component whose only content is a genogram
        // still produces a record instead of null, even if every text field is cleared.
        if (childhood is null && education is null && career is null && affective is null
            && origin is null && family is null && _genogramJson is null) return null;
        // The genogram has no field here: the value loaded is carried over on save.
        return new StoriaPersonaleSviluppo(childhood, education, career, affective, origin, family, _genogramJson);
    }
}

/// <summary>
/// Editor di <see cref="ProfiloPersonalita"/> — tratti e meccanismi di coping come elenchi
/// editabili una voce per riga.
/// </summary>
public sealed partial class ProfiloPersonalitaEditorViewModel()
    : ClinicalComponentEditor(AnamnesisComponentCode.ProfiloPersonalita,
        "Profilo della personalità")
{
    [ObservableProperty] private string? _traitsText;
    [ObservableProperty] private string? _copingMechanismsText;
    [ObservableProperty] private string? _strengthsAndInterests;

    public override void LoadFrom(ClinicalComponents c)
    {
        ProfiloPersonalita? v = c.ProfiloPersonalita;
        // JoinLines shows each list entry on its own line, and Build's SplitLines reads them back,
        // so edits are made line by line.
        TraitsText = JoinLines(v?.Traits);
        CopingMechanismsText = JoinLines(v?.CopingMechanisms);
        StrengthsAndInterests = v?.StrengthsAndInterests;
    }

    public override object? Build()
    {
        IReadOnlyList<string>? traits = SplitLines(TraitsText);
        IReadOnlyList<string>? coping = SplitLines(CopingMechanismsText);
        var interests = Trim(StrengthsAndInterests);
        // Null lists from SplitLines and a null interests value together mean an empty profile,
        // and no record is built.
        if (traits is null && coping is null && interests is null) return null;
        return new ProfiloPersonalita(traits, coping, interests);
    }
}

/// <summary>
/// Editor di <see cref="AnamnesiPsichiatrica"/> — condizioni fisiche rilevanti, percorsi
/// psicologici precedenti, consulenze psichiatriche, psicofarmaci (uno per riga), uso di sostanze.
/// </summary>
public sealed partial class AnamnesiPsichiatricaEditorViewModel()
    : ClinicalComponentEditor(AnamnesisComponentCode.AnamnesiPsichiatrica, "Anamnesi psichiatrica")
{
    [ObservableProperty] private string? _physicalConditionsImpacting;
    [ObservableProperty] private string? _previousPsychologicalPaths;
    [ObservableProperty] private string? _psychiatricConsults;
    [ObservableProperty] private string? _psychopharmaceuticalsText;
    [ObservableProperty] private string? _substanceUse;

    public override void LoadFrom(ClinicalComponents c)
    {
        AnamnesiPsichiatrica? v = c.AnamnesiPsichiatrica;
        PhysicalConditionsImpacting = v?.PhysicalConditionsImpacting;
        PreviousPsychologicalPaths = v?.PreviousPsychologicalPaths;
        PsychiatricConsults = v?.PsychiatricConsults;
        // Una riga "principio | dose | posologia" per farmaco; la riapertura non perde dose e posologia.
        IReadOnlyList<MedicationItem>? farmaci = v?.Psychopharmaceuticals;
        // An absent component or an empty list both give null text rather than an empty string. A
        // missing dosage or posology is written as an empty slot, so every line keeps its two
        // separators.
        PsychopharmaceuticalsText = farmaci is { Count: > 0 }
            ? string.Join('\n', farmaci.Select(m => $"{m.Drug} | {m.Dosage ?? ""} | {m.Posology ?? ""}"))
            : null;
        SubstanceUse = v?.SubstanceUse;
    }

    public override object? Build()
    {
        var physical = Trim(PhysicalConditionsImpacting);
        var path = Trim(PreviousPsychologicalPaths);
        var consults = Trim(PsychiatricConsults);
        var substance = Trim(SubstanceUse);

        IReadOnlyList<MedicationItem>? psychoPharm = null;
        IReadOnlyList<string>? lines = SplitLines(PsychopharmaceuticalsText);
        if (lines is not null)
            psychoPharm = lines.Select(l =>
            {
                // With a limit of 3, any further '|' stays inside the posology. For example, "X |
                // 10 mg | once daily" gives drug "X", dosage "10 mg" and posology "once daily". A
                // line without '|' gives only the drug, with dosage and posology null.
                var f = l.Split('|', 3);
                // The drug name uses string.Trim and not the base Trim, so it is never turned into
                // null the way the other two parts can be.
                return new MedicationItem(f[0].Trim(),
                    f.Length > 1 ? Trim(f[1]) : null,
                    f.Length > 2 ? Trim(f[2]) : null);
            }).ToList();

        // A medication list counts as content here, so lines of drugs alone are enough for a
        // record to be built.
        if (physical is null && path is null && consults is null && psychoPharm is null && substance is null) return null;
        return new AnamnesiPsichiatrica(physical, path, consults, psychoPharm, substance);
    }
}
