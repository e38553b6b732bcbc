/*
 * Edits the allergy section of a patient file as a list of row view models. LoadFrom rebuilds the
 * rows from the stored component. The AddAllergy and RemoveAllergy commands change the rows, and
 * LoadFrom and RemoveAllergy both leave at least one row in place. Build turns the rows that have
 * an allergen back into the domain component. Any edit to any row re-raises HasContent, so the UI
 * can re-read it.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.Input;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Allergie e intolleranze: one row per allergy with category, severity and reaction;
/// the section keeps a row even when empty.
/// </summary>
public sealed partial class AllergieIntolleranzeEditorViewModel : ClinicalComponentEditor
{
    public AllergieIntolleranzeEditorViewModel()
        : base(AnamnesisComponentCode.AllergieIntolleranze, "Allergie e intolleranze", true)
    {
    }

    /// <summary>Allergy rows; one blank row is always shown.</summary>
    public ObservableCollection<AllergyRowViewModel> Allergies { get; } = new ObservableCollection<AllergyRowViewModel>();

    /// <summary>"Non classificata" (placeholder) plus the four clinical categories.</summary>
    public IReadOnlyList<AllergyCategory?> CategoryOptions { get; } = new AllergyCategory?[]
    {
        null,
        AllergyCategory.Drug,
        AllergyCategory.Food,
        AllergyCategory.Environmental,
        AllergyCategory.Other,
    };

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents c)
    {
        // Clearing first makes a reload replace the rows instead of adding to them.
        this.Allergies.Clear();
        // A missing section and a null item list both load as no rows.
        foreach (AllergyItem allergy in c.AllergieIntolleranze?.Items ?? System.Array.Empty<AllergyItem>())
        {
            this.AddAllergyRow(allergy);
        }

        // An empty stored list still gets one blank row, so the table has a line to type into.
        if (this.Allergies.Count == 0)
        {
            this.AddAllergyRow();
        }

        // The rows were rebuilt in bulk, so HasContent is raised once here.
        this.OnPropertyChanged(nameof(this.HasContent));
    }

    [RelayCommand]
    private void AddAllergy()
    {
        this.AddAllergyRow();
    }

    [RelayCommand]
    private void RemoveAllergy(AllergyRowViewModel? row)
    {
        if (row is null)
        {
            return;
        }

        // If the row is not in the collection, Remove does nothing, but the one-row floor and the
        // HasContent notification still run.
        _ = this.Allergies.Remove(row);
        if (this.Allergies.Count == 0)
        {
            this.AddAllergyRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    /// <inheritdoc />
    public override object? Build()
    {
        // A row is dropped when Trim gives null for its allergen, even if its category or reaction
        // is filled. The placeholder null category is saved as Other.
        var items = this.Allergies
            .Where(a => Trim(a.Allergen) is not null)
            .Select(a => new AllergyItem(Trim(a.Allergen)!, a.Category ?? AllergyCategory.Other, Trim(a.Severity), Trim(a.Reaction)))
            .ToList();
        // Null means there is nothing to save, not an empty component.
        return items.Count == 0 ? null : new AllergieIntolleranze(items);
    }

    private void AddAllergyRow(AllergyItem? allergy = null)
    {
        var row = new AllergyRowViewModel
        {
            Allergen = allergy?.Allergen,
            Category = allergy?.Category,
            Severity = allergy?.Severity,
            Reaction = allergy?.Reaction,
        };
        // Each row forwards its own property changes as HasContent, so typing in a cell updates
        // the editor.
        row.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.HasContent));
        this.Allergies.Add(row);
    }
}
