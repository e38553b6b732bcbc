/*
 * Builds the editor panels of three patient-file sections in code, as vertical stacks of a caption
 * above a bound input. Every input binds by property name to the panel's DataContext, so the
 * editor view model must expose exactly these names (for example FullName or SurgeriesText), or
 * the field stays empty and edits are lost. AddSectionField holds the shared caption-and-text-box
 * step. The complaint editor also adds a date picker and an options combo box. The spacing of 10
 * is repeated in each builder rather than shared.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

/// <summary>
/// Sections whose editor view model no part of this view builds: plain label and field pairs
/// bound to the editor's properties.
/// </summary>
public partial class PatientFileDetailView : UserControl
{
    private static Control BuildMedicoCuranteEditor()
    {
        var panel = new StackPanel { Spacing = 10 };
        AddSectionField(panel, "Nome completo", "FullName", null);
        AddSectionField(panel, "Telefono", "Phone", null);
        AddSectionField(panel, "Email", "Email", null);
        AddSectionField(panel, "Struttura", "Organization", null);
        AddSectionField(panel, "Note", "Notes", 60);
        return panel;
    }

    private Control BuildMotivoConsultoEditor()
    {
        var panel = new StackPanel { Spacing = 10 };
        AddSectionField(panel, "Descrizione", "Description", 80);

        panel.Children.Add(new TextBlock { Text = "Data di insorgenza" });
        var onsetDate = new DatePicker();
        onsetDate.Bind(DatePicker.SelectedDateProperty, new Binding("OnsetDate"));
        panel.Children.Add(onsetDate);

        panel.Children.Add(new TextBlock { Text = "Esordio" });
        // The template lambda ignores the item and its arguments. Each combo item gets a fresh
        // control from BuildEnumItemText, and that control takes the item as its DataContext.
        var onset = new ComboBox { ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildEnumItemText()) };
        onset.Bind(ItemsControl.ItemsSourceProperty, new Binding("OnsetOptions"));
        // The list comes from OnsetOptions and the choice from Onset. The selected item must be
        // one of the OnsetOptions values for the combo box to show it.
        onset.Bind(ComboBox.SelectedItemProperty, new Binding("Onset"));
        panel.Children.Add(onset);

        AddSectionField(panel, "Durata", "Duration", null);
        AddSectionField(panel, "Parole chiave", "Keywords", null);
        return panel;
    }

    private static Control BuildAnamnesiPatologicaRemotaMedicaEditor()
    {
        var panel = new StackPanel { Spacing = 10 };
        AddSectionField(panel, "Interventi chirurgici (uno per riga)", "SurgeriesText", 60);
        AddSectionField(panel, "Traumi (uno per riga)", "TraumasText", 60);
        AddSectionField(panel, "Patologie croniche (una per riga)", "ChronicText", 60);
        AddSectionField(panel, "Farmaci assunti in passato", "PreviousMedications", 60);
        AddSectionField(panel, "Malattie infettive dell'infanzia", "ChildhoodInfections", 60);
        AddSectionField(panel, "Ricoveri (uno per riga)", "HospitalizationsText", 60);
        AddSectionField(panel, "Trasfusioni (una per riga)", "TransfusionsText", 60);
        return panel;
    }

    /// <summary>
    /// A null multilineHeight gives a single-line box with automatic height. A value allows line
    /// breaks and fixes the height, so Notes gets 60 units and Description 80. TextBox.Text binds
    /// two-way by default, so typing writes back to the path's property.
    /// </summary>
    private static void AddSectionField(StackPanel panel, string label, string path, double? multilineHeight)
    {
        panel.Children.Add(new TextBlock { Text = label });
        var textBox = new TextBox();
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        if (multilineHeight.HasValue)
        {
            textBox.AcceptsReturn = true;
            textBox.Height = multilineHeight.Value;
        }
        panel.Children.Add(textBox);
    }
}
