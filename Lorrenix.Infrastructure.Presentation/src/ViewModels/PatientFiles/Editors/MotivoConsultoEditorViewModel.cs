/*
 * An editor for the consultation-reason component. LoadFrom copies the stored MotivoConsulto into
 * bindable properties, the user edits them, and Build turns them back into a new MotivoConsulto,
 * or into null when nothing was filled in.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public sealed partial class MotivoConsultoEditorViewModel : ClinicalComponentEditor
{
    /// <summary>Scelte del campo "insorgenza": null (non specificata) o valore esplicito.</summary>
    public IReadOnlyList<OnsetKind?> OnsetOptions { get; } =
        new OnsetKind?[] { null, OnsetKind.Traumatic, OnsetKind.Gradual, OnsetKind.Other };

    public MotivoConsultoEditorViewModel()
        : base(AnamnesisComponentCode.MotivoConsulto, "Motivo del consulto") { }

    /// <summary>
    /// When c.MotivoConsulto is null, every property is set to null, so loading a file without this
    /// component clears any earlier values.
    /// </summary>
    public override void LoadFrom(ClinicalComponents c)
    {
        Description = c.MotivoConsulto?.Description;
        OnsetDate   = c.MotivoConsulto?.OnsetDate;
        Onset       = c.MotivoConsulto?.Onset;
        Duration    = c.MotivoConsulto?.Duration;
        Keywords    = c.MotivoConsulto?.Keywords;
    }

    /// <summary>
    /// Text fields count as empty when Trim returns null for them. For example, if only Onset is
    /// Gradual, the result is a MotivoConsulto with every other field null.
    /// </summary>
    public override object? Build() =>
        Trim(Description) is null && OnsetDate is null && Onset is null && Trim(Duration) is null && Trim(Keywords) is null
            ? (object?)null
            : new MotivoConsulto(Trim(Description), OnsetDate, Onset, Trim(Duration), Trim(Keywords));

    [ObservableProperty] private string? _description;
    [ObservableProperty] private DateTimeOffset? _onsetDate;
    [ObservableProperty] private OnsetKind? _onset;
    [ObservableProperty] private string? _duration;
    [ObservableProperty] private string? _keywords;
}
