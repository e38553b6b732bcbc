/*
 * Builds a vertical stack of labelled input controls for a physiological-history editor, with each
 * control bound by property path. The bindings have no source, so they resolve against whichever
 * DataContext the returned panel inherits once the caller attaches it. Small helpers add labels
 * and text boxes, and the multiline helper reuses the single-line one.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Controls appear top to bottom in the order they are added here, so reordering calls reorders
    /// the form.
    /// </summary>
    private static StackPanel BuildAnamnesiFisiologicaMedicaEditor()
    {
        var panel = new StackPanel { Spacing = 8 };

        panel.Children.Add(new TextBlock { Text = "Dati perinatali", FontWeight = FontWeight.SemiBold });
        AddMultilineTextBox(panel, "PerinatalData", 60);

        AddLabel(panel, "Alimentazione");
        AddMultilineTextBox(panel, "Diet", 60);

        AddLabel(panel, "Variazioni di peso recenti");
        AddTextBox(panel, "WeightChanges");

        AddLabel(panel, "Attività fisica");
        AddMultilineTextBox(panel, "PhysicalActivity", 60);

        AddLabel(panel, "Ritmi sonno-veglia");
        AddTextBox(panel, "SleepWakeRhythm");

        AddLabel(panel, "Sigarette/die");
        // Typed values are clamped to the range 0 to 200 rather than allowed beyond it.
        var cigarettesPerDay = new NumericUpDown { Minimum = 0, Maximum = 200 };
        cigarettesPerDay.Bind(NumericUpDown.ValueProperty, new Binding("CigarettesPerDay"));
        panel.Children.Add(cigarettesPerDay);

        AddLabel(panel, "Anni-pacchetto");
        // Pack-years is free text, not numeric; the returned box is kept only to set its hint.
        var packYears = AddTextBox(panel, "PackYears");
        packYears.PlaceholderText = "es. 10";

        AddLabel(panel, "Alcol (quantità e frequenza)");
        AddTextBox(panel, "AlcoholQuantity");

        AddLabel(panel, "Uso di sostanze");
        AddMultilineTextBox(panel, "DrugUse", 60);

        AddLabel(panel, "Alvo e diuresi");
        AddMultilineTextBox(panel, "BowelDiuresisHabits", 60);

        AddLabel(panel, "Anamnesi ginecologica/andrologica");
        AddMultilineTextBox(panel, "GynecologicalAndrologicalHistory", 80);

        return panel;
    }

    private static void AddLabel(StackPanel panel, string text)
    {
        panel.Children.Add(new TextBlock { Text = text });
    }

    /// <summary>
    /// Returns the added control so callers can adjust it afterwards.
    /// </summary>
    private static TextBox AddTextBox(StackPanel panel, string bindingPath)
    {
        var textBox = new TextBox();
        textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
        panel.Children.Add(textBox);
        return textBox;
    }

    /// <summary>
    /// Adds a normal bound box, then lets Enter insert new lines and fixes its height, for example
    /// 60 or 80.
    /// </summary>
    private static TextBox AddMultilineTextBox(StackPanel panel, string bindingPath, double height)
    {
        var textBox = AddTextBox(panel, bindingPath);
        textBox.AcceptsReturn = true;
        textBox.Height = height;
        return textBox;
    }
}
