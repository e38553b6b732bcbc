/*
 * Builds a vertical editor of body-system rows for the patient file detail view, where each row
 * pairs a label, a three-state checkbox and a notes box. BuildRevisioneSistemiOsteopaticaEditor
 * calls BuildSystemRow once for each system, passing the property paths that the row's controls
 * bind to. The bindings name no source, so they resolve against whatever DataContext the panel
 * inherits once it is placed in the view.
 */
namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;
using System.ComponentModel.Design.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Semi.Avalonia;
using FluentIcons.Avalonia;
using ColorTextBlock.Avalonia;
using Avalonia.Platform.Storage;
using Avalonia.Controls.ApplicationLifetimes;
using System.Diagnostics.CodeAnalysis;

public partial class PatientFileDetailView : UserControl
{
    private static StackPanel BuildRevisioneSistemiOsteopaticaEditor()
    {
        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(BuildSystemRow("Respiratorio", "RespiratoryIssue", "RespiratoryNotes"));
        panel.Children.Add(BuildSystemRow("Cardiovascolare", "CardiovascularIssue", "CardiovascularNotes"));
        panel.Children.Add(BuildSystemRow("Gastrointestinale", "GastrointestinalIssue", "GastrointestinalNotes"));
        panel.Children.Add(BuildSystemRow("Genitourinario", "GenitourinaryIssue", "GenitourinaryNotes"));
        panel.Children.Add(BuildSystemRow("Visivo", "VisualIssue", "VisualNotes"));
        panel.Children.Add(BuildSystemRow("Stomatognatico", "StomatognathicIssue", "StomatognathicNotes"));
        return panel;
    }

    private static Grid BuildSystemRow(string label, string checkedPath, string notePath)
    {
        // The fixed 180-pixel label column keeps the checkboxes of all six rows lined up, and the
        // notes column takes the remaining width.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("180,Auto,*"),
            Margin = new Thickness(0, 0, 0, 4)
        };

        var title = new TextBlock
        {
            Text = label,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(title, 0);
        row.Children.Add(title);

        // Three-state mode adds a null state besides checked and unchecked, so the bound property
        // can receive null as well as true or false.
        var check = new CheckBox { IsThreeState = true };
        Grid.SetColumn(check, 1);
        check.Bind(ToggleButton.IsCheckedProperty, new Binding(checkedPath));
        row.Children.Add(check);

        var note = new TextBox
        {
            PlaceholderText = "Note",
            Margin = new Thickness(6, 0, 0, 0)
        };
        Grid.SetColumn(note, 2);
        note.Bind(TextBox.TextProperty, new Binding(notePath));
        row.Children.Add(note);

        return row;
    }
}
