/*
 * Builds a vertical form of captioned editors for lifestyle details, each bound by property name
 * to whatever data context the panel inherits from the view. The builder is static and takes no
 * input, so every call yields an identical, separate control tree, and no values are read until
 * that tree sits under a data context exposing these names.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Returns a new panel on each call, so callers must not share one instance between two
    /// parents.
    /// </summary>
    private static StackPanel BuildStileDiVitaEditor()
    {
        var panel = new StackPanel { Spacing = 8 };

        panel.Children.Add(new TextBlock { Text = "Alimentazione" });
        // AcceptsReturn lets the text hold line breaks, while the fixed height of 50 keeps the box
        // from growing with its content.
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("Nutrition"),
            AcceptsReturn = true,
            Height = 50
        });

        panel.Children.Add(new TextBlock { Text = "Idratazione" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("Hydration") });

        panel.Children.Add(new TextBlock { Text = "Alvo" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("BowelHabits") });

        panel.Children.Add(new TextBlock { Text = "Diuresi" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("Diuresis") });

        panel.Children.Add(new TextBlock { Text = "Qualità sonno" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("SleepQuality") });

        panel.Children.Add(new TextBlock { Text = "Ore di sonno" });
        // The range limits typed values, so entering 30 ends up as 24; the control works in
        // decimals, which the binding converts to and from the source property.
        panel.Children.Add(new NumericUpDown
        {
            Minimum = 0m,
            Maximum = 24m,
            [!NumericUpDown.ValueProperty] = new Binding("SleepHours")
        });

        panel.Children.Add(new TextBlock { Text = "Posizioni di sonno" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("SleepPositions") });

        panel.Children.Add(new TextBlock { Text = "Attività fisica" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("PhysicalActivity"),
            AcceptsReturn = true,
            Height = 50
        });

        // Three states let the box show checked, unchecked or indeterminate, the last matching a
        // null value, so "not recorded" stays distinct from "no".
        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("Smoking"),
            Content = "Fumatore",
            IsThreeState = true
        });
        // The details box follows its checkbox but has no binding to it, so it stays editable
        // whatever the checkbox state.
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("SmokingDetails"),
            PlaceholderText = "Dettagli fumo"
        });

        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("Alcohol"),
            Content = "Consumo di alcol",
            IsThreeState = true
        });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("AlcoholDetails"),
            PlaceholderText = "Dettagli alcol"
        });

        return panel;
    }
}
