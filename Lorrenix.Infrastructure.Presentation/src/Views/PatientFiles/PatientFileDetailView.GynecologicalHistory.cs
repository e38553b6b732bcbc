/*
 * Builds an editor panel for gynecological history in code, with no XAML. Each input binds by
 * property name and carries no source, so it reads and writes the DataContext it inherits. The
 * caller must place the returned panel where that context exposes these names.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private static Control BuildAnamnesiGinecologicaEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        panel.Children.Add(new TextBlock { Text = "Regolarità del ciclo" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("CycleRegularity"),
            AcceptsReturn = true,
            Height = 60
        });

        panel.Children.Add(new TextBlock { Text = "Gravidanze" });
        // Pregnancy and birth counts are limited to the range 0–20.
        panel.Children.Add(new NumericUpDown
        {
            Minimum = 0,
            Maximum = 20,
            [!NumericUpDown.ValueProperty] = new Binding("Pregnancies")
        });

        panel.Children.Add(new TextBlock { Text = "Parti" });
        panel.Children.Add(new NumericUpDown
        {
            Minimum = 0,
            Maximum = 20,
            [!NumericUpDown.ValueProperty] = new Binding("Births")
        });

        panel.Children.Add(new TextBlock { Text = "Dettagli parti (eutocici, cesarei, episiotomie)" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("BirthsDetails"),
            AcceptsReturn = true,
            Height = 60
        });

        // IsThreeState lets the checkbox show a third, indeterminate state, so a null Menopause
        // value stays distinct from false.
        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("Menopause"),
            Content = "Menopausa",
            IsThreeState = true
        });

        // This picker has no label of its own and relies on the checkbox above it. It stays
        // editable whatever the checkbox shows.
        panel.Children.Add(new DatePicker
        {
            [!DatePicker.SelectedDateProperty] = new Binding("MenopauseDate")
        });

        panel.Children.Add(new TextBlock { Text = "Note" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("Notes"),
            AcceptsReturn = true,
            Height = 60
        });

        return panel;
    }
}
