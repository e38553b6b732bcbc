/*
 * Builds the psychiatric history editor as a vertical stack of labels, each followed by a
 * multiline text box bound by property name to whatever object the view supplies as its data
 * context. One helper creates every box, so all boxes share the same binding and line-break
 * behaviour and differ only in path and height.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private static Control BuildAnamnesiPsichiatricaEditor()
    {
        var panel = new StackPanel { Spacing = 10d };

        panel.Children.Add(new TextBlock
        {
            Text = "Condizioni fisiche che influenzano il benessere psicologico",
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(CreateNotesBox("PhysicalConditionsImpacting", 80d));

        panel.Children.Add(new TextBlock { Text = "Percorsi psicologici/psicoterapeutici precedenti" });
        panel.Children.Add(CreateNotesBox("PreviousPsychologicalPaths", 80d));

        panel.Children.Add(new TextBlock { Text = "Consulti psichiatrici" });
        panel.Children.Add(CreateNotesBox("PsychiatricConsults", 60d));

        panel.Children.Add(new TextBlock { Text = "Psicofarmaci in uso (uno per riga: farmaco | dose | posologia)" });
        // The label above asks for one medication per line with pipe-separated fields; a monospace
        // font keeps those columns aligned.
        var medicationsBox = CreateNotesBox("PsychopharmaceuticalsText", 100d);
        medicationsBox.FontFamily = new FontFamily("Cascadia Mono,Consolas,Menlo,monospace");
        panel.Children.Add(medicationsBox);

        panel.Children.Add(new TextBlock { Text = "Uso di sostanze" });
        panel.Children.Add(CreateNotesBox("SubstanceUse", 60d));

        return panel;
    }

    private static TextBox CreateNotesBox(string path, double height)
    {
        var textBox = new TextBox();
        // A binding with only a path resolves against the box's inherited DataContext.
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        textBox.AcceptsReturn = true;
        // The height is fixed, so the box does not grow with its content.
        textBox.Height = height;
        return textBox;
    }
}
