/*
 * Builds a stack of labeled multiline text boxes for the present-illness section, each bound by
 * property path to the DataContext the panel inherits once it is placed in the view.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private static StackPanel BuildAnamnesiPatologicaProssimaMedicaEditor()
    {
        var panel = new StackPanel { Spacing = 10.0 };

        panel.Children.Add(new TextBlock { Text = "Evoluzione" });
        panel.Children.Add(CreateMultilineBox("Progression", 80.0));

        panel.Children.Add(new TextBlock { Text = "Esami eseguiti (tipo | data | esito)" });
        var examsBox = CreateMultilineBox("ExamsText", 80.0);
        // A monospace fallback chain keeps the pipe-separated exam columns aligned; the first
        // installed family in the list is used.
        examsBox.FontFamily = new FontFamily("Cascadia Mono,Consolas,Menlo,monospace");
        panel.Children.Add(examsBox);

        panel.Children.Add(new TextBlock { Text = "Trattamenti tentati" });
        panel.Children.Add(CreateMultilineBox("TreatmentsTried", 60.0));

        panel.Children.Add(new TextBlock { Text = "Esiti" });
        panel.Children.Add(CreateMultilineBox("Outcomes", 60.0));

        panel.Children.Add(new TextBlock { Text = "Correlazione con i pasti" });
        panel.Children.Add(CreateMultilineBox("CorrelationWithMeals", 60.0));

        panel.Children.Add(new TextBlock { Text = "Correlazione con la respirazione" });
        panel.Children.Add(CreateMultilineBox("CorrelationWithBreathing", 60.0));

        panel.Children.Add(new TextBlock { Text = "Correlazione con lo sforzo" });
        panel.Children.Add(CreateMultilineBox("CorrelationWithEffort", 60.0));

        return panel;
    }

    private static TextBox CreateMultilineBox(string bindingPath, double height)
    {
        // A fixed height keeps the box from growing with its content, and AcceptsReturn lets Enter
        // insert line breaks.
        var textBox = new TextBox
        {
            AcceptsReturn = true,
            Height = height
        };
        // Text binds two-way by default, so edits flow back to the bound property; a path that
        // matches no property leaves the box empty without throwing.
        textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
        return textBox;
    }
}
