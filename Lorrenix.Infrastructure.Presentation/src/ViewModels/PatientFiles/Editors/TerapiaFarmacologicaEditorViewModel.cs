/*
 * Edits the medication section as one row per drug, with dosage, posology and a supplement flag.
 * LoadFrom rebuilds the rows from the stored component and always leaves at least one row. The add
 * and remove commands keep that floor too. Build turns the rows that name a drug into
 * MedicationItem values. Every row forwards its property changes as HasContent.
 */
using System.Collections.ObjectModel;

using CommunityToolkit.Mvvm.Input;

using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Terapia farmacologica: one row per medication (drug / dosage / posology /
/// supplement flag); the section keeps a row even when empty.
/// </summary>
public sealed partial class TerapiaFarmacologicaEditorViewModel : ClinicalComponentEditor
{
    public TerapiaFarmacologicaEditorViewModel()
        : base(AnamnesisComponentCode.TerapiaFarmacologica, "Terapia farmacologica", false)
    {
    }

    /// <summary>Medication rows; one blank row is always shown.</summary>
    public ObservableCollection<MedicationRowViewModel> Medications { get; } = new ObservableCollection<MedicationRowViewModel>();

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents c)
    {
        // Clearing first makes a reload replace the rows instead of adding to them.
        this.Medications.Clear();
        foreach (MedicationItem medication in c.TerapiaFarmacologica?.Medications ?? System.Array.Empty<MedicationItem>())
        {
            this.AddMedicationRow(medication);
        }

        // An empty or missing medication list still shows one blank row.
        if (this.Medications.Count == 0)
        {
            this.AddMedicationRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    [RelayCommand]
    private void AddMedication()
    {
        this.AddMedicationRow();
    }

    [RelayCommand]
    private void RemoveMedication(MedicationRowViewModel? row)
    {
        if (row is null)
        {
            return;
        }

        // If the row is not in the collection, Remove does nothing, but the blank-row floor and
        // the notification still run.
        _ = this.Medications.Remove(row);
        if (this.Medications.Count == 0)
        {
            this.AddMedicationRow();
        }

        this.OnPropertyChanged(nameof(this.HasContent));
    }

    /// <inheritdoc />
    public override object? Build()
    {
        // The drug is required: a row with only dosage, posology or the supplement flag set is
        // dropped. The flag is copied as it is.
        var items = this.Medications
            .Where(m => Trim(m.Drug) is not null)
            .Select(m => new MedicationItem(Trim(m.Drug)!, Trim(m.Dosage), Trim(m.Posology), m.IsSupplement))
            .ToList();
        // Null means no medication to save, so no empty component is produced.
        return items.Count == 0 ? null : new TerapiaFarmacologica(items);
    }

    private void AddMedicationRow(MedicationItem? medication = null)
    {
        // With no medication, the supplement flag defaults to false and the text fields stay null.
        var row = new MedicationRowViewModel
        {
            Drug = medication?.Drug,
            Dosage = medication?.Dosage,
            Posology = medication?.Posology,
            IsSupplement = medication?.IsSupplement ?? false,
        };
        // Each row forwards its edits as HasContent so the editor's content state stays current.
        row.PropertyChanged += (_, _) => this.OnPropertyChanged(nameof(this.HasContent));
        this.Medications.Add(row);
    }
}
