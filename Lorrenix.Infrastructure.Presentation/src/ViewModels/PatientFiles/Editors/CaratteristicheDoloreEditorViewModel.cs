/*
 * Edits the pain-characteristics anamnesis component. LoadFrom copies an existing
 * CaratteristicheDolore record into observable properties, and Build turns those properties back
 * into a new record. A missing record loads as nulls and false flags. Build returns null when
 * nothing is filled in, so an untouched editor yields no record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class CaratteristicheDoloreEditorViewModel : ClinicalComponentEditor
{
    public CaratteristicheDoloreEditorViewModel() : base(
        AnamnesisComponentCode.CaratteristicheDolore,
        "Caratteristiche del dolore",
        isCritical: false)
    {
    }

    [ObservableProperty] private string? _location;
    [ObservableProperty] private string? _irradiation;
    [ObservableProperty] private PainQuality? _quality;
    [ObservableProperty] private int? _vasIntensity;
    [ObservableProperty] private string? _aggravatingFactors;
    [ObservableProperty] private string? _relievingFactors;
    [ObservableProperty] private bool _morningStiffness;
    [ObservableProperty] private bool _nightPain;
    [ObservableProperty] private bool _worseAtEnd;

    /// <summary>
    /// A leading null entry lets the selector offer "no quality" next to every PainQuality value.
    /// </summary>
    public IReadOnlyList<PainQuality?> QualityOptions { get; } =
        [null, .. Enum.GetValues<PainQuality>().Cast<PainQuality?>()];

    public override void LoadFrom(ClinicalComponents c)
    {
        Location = c.CaratteristicheDolore?.Location;
        Irradiation = c.CaratteristicheDolore?.Irradiation;
        Quality = c.CaratteristicheDolore?.Quality;
        VasIntensity = c.CaratteristicheDolore?.VasIntensity;
        AggravatingFactors = c.CaratteristicheDolore?.AggravatingFactors;
        RelievingFactors = c.CaratteristicheDolore?.RelievingFactors;
        // The flags are non-nullable, so they fall back to false when the record or its Pattern is
        // missing.
        MorningStiffness = c.CaratteristicheDolore?.Pattern?.MorningStiffness ?? false;
        NightPain = c.CaratteristicheDolore?.Pattern?.NightPain ?? false;
        WorseAtEnd = c.CaratteristicheDolore?.Pattern?.WorseAtEnd ?? false;
    }

    public override object? Build()
    {
        // Text fields count as empty when Trim returns null for them. Null is returned only if all
        // text is empty, Quality and VasIntensity are unset and every flag is off.
        if (Trim(Location) is null && Trim(Irradiation) is null
            && Quality is null && VasIntensity is null
            && Trim(AggravatingFactors) is null && Trim(RelievingFactors) is null
            && !MorningStiffness && !NightPain && !WorseAtEnd)
            return null;

        // All-false flags give a null pattern. LoadFrom reads a null pattern back as all false.
        var pattern = MorningStiffness || NightPain || WorseAtEnd
            ? new PainPattern24h(MorningStiffness, NightPain, WorseAtEnd)
            : null;

        return new CaratteristicheDolore(
            Trim(Location), Trim(Irradiation),
            Quality, VasIntensity,
            Trim(AggravatingFactors), Trim(RelievingFactors),
            pattern);
    }
}
