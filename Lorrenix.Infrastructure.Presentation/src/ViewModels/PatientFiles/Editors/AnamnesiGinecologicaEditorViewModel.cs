/*
 * Edits the gynecological anamnesis section of a patient's clinical components. LoadFrom copies
 * each field of the stored record into an observable property for binding, and Build turns the
 * edited values back into a new record. When every field is empty, Build returns null instead of a
 * record with nothing in it.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>Tipizzato: anamnesi ginecologica.</summary>
public sealed partial class AnamnesiGinecologicaEditorViewModel : ClinicalComponentEditor
{
    public AnamnesiGinecologicaEditorViewModel()
        : base(AnamnesisComponentCode.AnamnesiGinecologica, "Anamnesi ginecologica", false) { }

    [ObservableProperty] private string? _cycleRegularity;
    [ObservableProperty] private int? _pregnancies;
    [ObservableProperty] private int? _births;
    [ObservableProperty] private string? _birthsDetails;
    [ObservableProperty] private bool? _menopause;
    [ObservableProperty] private DateTimeOffset? _menopauseDate;
    [ObservableProperty] private string? _notes;

    public override void LoadFrom(ClinicalComponents c)
    {
        // If the record is absent, the null-conditional access sets every property to null, which
        // also clears any values left from an earlier load.
        CycleRegularity = c.AnamnesiGinecologica?.CycleRegularity;
        Pregnancies = c.AnamnesiGinecologica?.Pregnancies;
        Births = c.AnamnesiGinecologica?.Births;
        BirthsDetails = c.AnamnesiGinecologica?.BirthsDetails;
        Menopause = c.AnamnesiGinecologica?.Menopause;
        MenopauseDate = c.AnamnesiGinecologica?.MenopauseDate;
        Notes = c.AnamnesiGinecologica?.Notes;
    }

    public override object? Build()
    {
        // Text fields count as empty when Trim returns null. The numbers, flag and date count as
        // empty only when null, so zero pregnancies or a false menopause flag still produce a
        // record.
        if (Trim(CycleRegularity) is null && Pregnancies is null && Births is null
            && Trim(BirthsDetails) is null && Menopause is null && MenopauseDate is null
            && Trim(Notes) is null)
        {
            return null;
        }

        // Text goes through Trim again instead of reusing the check's results. The numeric,
        // boolean and date values pass through unchanged.
        return new AnamnesiGinecologica(Trim(CycleRegularity), Pregnancies, Births,
            Trim(BirthsDetails), Menopause, MenopauseDate, Trim(Notes));
    }
}
