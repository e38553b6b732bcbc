/*
 * Builds the psychological-problem-history editor as a vertical stack of labelled multi-line text
 * boxes, each bound by name to a property of the DataContext the panel inherits.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Each call returns a new panel, and fields appear in the order they are added.
    /// </summary>
    private static StackPanel BuildStoriaProblemaPsicologicoEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        AddNoteField(panel, "Esordio", "Onset", 60);
        AddNoteField(panel, "Frequenza, intensità, durata", "FrequencyIntensityDuration", 60);
        AddNoteField(panel, "Impatto su lavoro/scuola", "WorkSchoolImpact", 60);
        AddNoteField(panel, "Impatto sulla vita sociale", "SocialImpact", 60);
        AddNoteField(panel, "Impatto sulla vita affettiva", "AffectiveImpact", 60);
        AddNoteField(panel, "Impatto sulla vita familiare", "FamilyImpact", 60);
        // This field is taller, at 80 instead of 60.
        AddNoteField(panel, "Tentativi di soluzione pregressi", "PreviousAttempts", 80);

        return panel;
    }

    private static void AddNoteField(StackPanel panel, string label, string bindingPath, double height)
    {
        panel.Children.Add(new TextBlock { Text = label });

        var textBox = new TextBox();
        panel.Children.Add(textBox);
        // No mode or source is given, so the property's default mode applies.
        textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
        textBox.AcceptsReturn = true;
        textBox.Height = height;
    }
}
