/*
 * Maps the treating doctor data in the clinical components to five editable text properties and
 * back. LoadFrom copies each field, and Build trims them and creates the record only when a name
 * remains.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editor per i dati del medico curante (MMG/PLS).
/// </summary>
public sealed partial class MedicoCuranteEditorViewModel : ClinicalComponentEditor
{
    [ObservableProperty] private string? _fullName;
    [ObservableProperty] private string? _phone;
    [ObservableProperty] private string? _email;
    [ObservableProperty] private string? _organization;
    [ObservableProperty] private string? _notes;

    public MedicoCuranteEditorViewModel()
        : base(AnamnesisComponentCode.MedicoCurante, "Medico curante (MMG / PLS)", false) { }

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents c)
    {
        // When no doctor is stored, every property becomes null, which clears any earlier input.
        FullName     = c.MedicoCurante?.FullName;
        Phone        = c.MedicoCurante?.Phone;
        Email        = c.MedicoCurante?.Email;
        Organization = c.MedicoCurante?.Organization;
        Notes        = c.MedicoCurante?.Notes;
    }

    /// <inheritdoc />
    public override object Build()
    {
        var name = Trim(FullName);
        // The name is the only required field. Without it, Build returns null! and drops the other
        // fields even if they are filled.
        if (name is null) return null!;
        return new MedicoCurante(
            FullName:     name,
            Phone:        Trim(Phone),
            Email:        Trim(Email),
            Organization: Trim(Organization),
            Notes:        Trim(Notes));
    }
}
