/*
 * Builds the medical systems review editor as a vertical stack of nine rows, one per body system.
 * Each row pairs a fixed label with a three-state checkbox and a note box. Both are bound by path
 * name to properties of the DataContext the panel inherits, so the rows hold no data of their own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    // Una riga per categoria clinica: nome, stato a tre valori e note.
    private static StackPanel BuildRevisioneSistemiMedicaEditor()
    {
        var panel = new StackPanel { Spacing = 8D };

        // The call order is the on-screen order. Each path must match a property name on the bound
        // data, because binding paths are strings and are not checked when the code compiles.
        AddCategoryRow(panel, "Cardiovascolare", "CardiovascularIssue", "CardiovascularNotes");
        AddCategoryRow(panel, "Respiratorio", "RespiratoryIssue", "RespiratoryNotes");
        AddCategoryRow(panel, "Gastrointestinale", "GastrointestinalIssue", "GastrointestinalNotes");
        AddCategoryRow(panel, "Genitourinario", "GenitourinaryIssue", "GenitourinaryNotes");
        AddCategoryRow(panel, "Neurologico", "NeurologicalIssue", "NeurologicalNotes");
        AddCategoryRow(panel, "Endocrino", "EndocrineIssue", "EndocrineNotes");
        AddCategoryRow(panel, "Emolinfopoietico", "HematopoieticIssue", "HematopoieticNotes");
        AddCategoryRow(panel, "Osteoarticolare", "OsteoarticularIssue", "OsteoarticularNotes");
        AddCategoryRow(panel, "Tegumentario", "IntegumentaryIssue", "IntegumentaryNotes");

        return panel;
    }

    private static void AddCategoryRow(StackPanel panel, string label, string checkedPath, string notePath)
    {
        // The 180-pixel first column keeps labels aligned across rows. The Auto column fits the
        // checkbox, and the Star column gives the note box all remaining width.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(180D, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(0D, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(1D, GridUnitType.Star)),
            },
            Margin = new Thickness(0D, 0D, 0D, 4D),
        };

        var title = new TextBlock
        {
            Text = label,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(title, 0);
        row.Children.Add(title);

        // With three states, IsChecked can be true, false or null, so a category can stay
        // unanswered.
        var check = new CheckBox { IsThreeState = true };
        Grid.SetColumn(check, 1);
        check.Bind(CheckBox.IsCheckedProperty, new Binding(checkedPath));
        row.Children.Add(check);

        // The left margin gives space between the checkbox and the note box.
        var note = new TextBox
        {
            PlaceholderText = "Note",
            Margin = new Thickness(6D, 0D, 0D, 0D),
        };
        Grid.SetColumn(note, 2);
        note.Bind(TextBox.TextProperty, new Binding(notePath));
        row.Children.Add(note);

        panel.Children.Add(row);
    }
}
