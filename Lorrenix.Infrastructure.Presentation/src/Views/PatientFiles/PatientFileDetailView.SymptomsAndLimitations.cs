/*
 * Builds, in code rather than markup, the editor panels for associated symptoms and functional
 * limitations in the patient file detail view. Every control binds by property path to the data
 * context it inherits, so neither builder needs a view model reference. Both builders stack labels
 * with controls made by the two private helpers: bound check boxes and multiline note boxes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    #region Templates

    internal static Control BuildSintomiAssociatiEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        panel.Children.Add(CreateSymptomCheckBox("Parestesie", "Paresthesias"));
        panel.Children.Add(CreateSymptomCheckBox("Nausea", "Nausea"));
        panel.Children.Add(CreateSymptomCheckBox("Vertigine", "Vertigo"));

        panel.Children.Add(new TextBlock { Text = "Altri sintomi" });
        panel.Children.Add(CreateNoteTextBox("OtherSymptoms", 60));

        panel.Children.Add(new TextBlock { Text = "Note cliniche" });
        panel.Children.Add(CreateNoteTextBox("ClinicalNotes", 60));

        return panel;
    }

    internal static Control BuildLimitazioniFunzionaliEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        panel.Children.Add(new TextBlock { Text = "Limitazioni lavorative" });
        panel.Children.Add(CreateNoteTextBox("WorkLimitations", 80));

        panel.Children.Add(new TextBlock { Text = "Limitazioni sportive" });
        panel.Children.Add(CreateNoteTextBox("SportLimitations", 80));

        var hint = new TextBlock
        {
            FontSize = 11,
            FontStyle = FontStyle.Italic
        };
        // The hint shows the ADL notes read-only, unlike the editable limitation boxes above it.
        hint.Bind(TextBlock.TextProperty, new Binding("AdlNotes"));
        // Binding to the resource observable rather than reading the brush once lets the colour
        // follow theme or resource changes.
        hint.Bind(TextBlock.ForegroundProperty, hint.GetResourceObservable("TextFillColorTertiaryBrush"));
        // The hint is hidden when the notes are null or empty, so no blank italic line is left in
        // the panel.
        hint.Bind(Visual.IsVisibleProperty, new Binding("AdlNotes")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        });
        panel.Children.Add(hint);

        return panel;
    }

    private static CheckBox CreateSymptomCheckBox(string content, string bindingPath)
    {
        var checkBox = new CheckBox { Content = content };
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding(bindingPath));
        return checkBox;
    }

    /// <summary>
    /// AcceptsReturn makes Enter insert a line break in the note. The fixed height keeps the box
    /// the same size however long the text is.
    /// </summary>
    private static TextBox CreateNoteTextBox(string bindingPath, double height)
    {
        var textBox = new TextBox
        {
            AcceptsReturn = true,
            Height = height
        };
        textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
        return textBox;
    }

    #endregion
}
