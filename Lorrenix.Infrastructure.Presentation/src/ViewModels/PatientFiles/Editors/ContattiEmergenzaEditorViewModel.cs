/*
 * Turns stored emergency contacts into editable rows and turns those rows back into a domain
 * value. LoadFrom copies stored contacts into rows, and AddContact and RemoveContact change the
 * list. Build trims each row and keeps only the complete ones. Every row re-raises HasContent when
 * any of its fields changes. The list always keeps at least one row, so the form never shows an
 * empty table.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Riga editabile per un singolo contatto di emergenza.
/// </summary>
public sealed partial class EmergencyContactRowViewModel : ObservableObject
{
    /// <summary>
    /// Build requires these first three fields and leaves Notes optional.
    /// </summary>
    [ObservableProperty] private string? _fullName;
    [ObservableProperty] private string? _relationship;
    [ObservableProperty] private string? _phone;
    [ObservableProperty] private string? _notes;
}

/// <summary>
/// Editor per la lista di contatti di emergenza.
/// Permette di aggiungere e rimuovere più contatti prima di salvare.
/// </summary>
public sealed partial class ContattiEmergenzaEditorViewModel : ClinicalComponentEditor
{
    /// <summary>Lista editabile dei contatti di emergenza.</summary>
    public ObservableCollection<EmergencyContactRowViewModel> Contacts { get; } = [];

    public ContattiEmergenzaEditorViewModel()
        : base(AnamnesisComponentCode.ContattiEmergenza, "Contatti di emergenza", false) { }

    /// <inheritdoc />
    public override void LoadFrom(ClinicalComponents components)
    {
        // Clearing first makes a reload replace the earlier rows instead of appending to them; a
        // missing component or list gives zero rows here.
        Contacts.Clear();
        foreach (var c in components.ContattiEmergenza?.Contacts ?? [])
            AddContactRow(c);
        // A blank placeholder row gives the user a line to type in when nothing is stored.
        if (Contacts.Count == 0)
            AddContactRow(null);
        // This is raised explicitly because row values are set before the row handler is attached,
        // so loading itself raises no row events.
        OnPropertyChanged(nameof(HasContent));
    }

    [RelayCommand]
    private void AddContact() => AddContactRow(null);

    [RelayCommand]
    private void RemoveContact(EmergencyContactRowViewModel row)
    {
        if (row is not null)
        {
            // A row that is not in the list is ignored by Remove.
            Contacts.Remove(row);
            // Removing the last row swaps it for a blank one, keeping the at-least-one-row rule.
            if (Contacts.Count == 0)
                AddContactRow(null);
            OnPropertyChanged(nameof(HasContent));
        }
    }

    /// <inheritdoc />
    public override object Build()
    {
        // A row is dropped when Trim gives null for its name, relationship or phone, so
        // half-filled rows are lost without warning; Notes may stay null.
        var entries = Contacts
            .Select(c => (
                FullName:     Trim(c.FullName),
                Relationship: Trim(c.Relationship),
                Phone:        Trim(c.Phone),
                Notes:        Trim(c.Notes)))
            .Where(c => c.FullName is not null && c.Relationship is not null && c.Phone is not null)
            .Select(c => new EmergencyContact(
                FullName:     c.FullName!,
                Relationship: c.Relationship!,
                Phone:        c.Phone!,
                Notes:        c.Notes))
            .ToList();

        // With no complete row, the result is null! rather than an empty list component.
        return entries.Count > 0 ? new ContattiEmergenza(entries) : null!;
    }

    private void AddContactRow(EmergencyContact? contact = null)
    {
        var row = new EmergencyContactRowViewModel
        {
            FullName     = contact?.FullName,
            Relationship = contact?.Relationship,
            Phone        = contact?.Phone,
            Notes        = contact?.Notes
        };
        // After creation, any edit to any field of the row updates the editor's HasContent.
        row.PropertyChanged += (_, _) => OnPropertyChanged(nameof(HasContent));
        Contacts.Add(row);
    }
}
