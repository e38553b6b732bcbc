/*
 * Builds, in code, the pain-characteristics editor and the body-chart editor for the patient file
 * detail view. The pain editor stacks labelled inputs whose bindings name properties but no
 * source, so they resolve against whatever DataContext the panel inherits. The quality drop-down
 * renders each option through BuildEnumItemText.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Threading;

using ColorTextBlock.Avalonia;

using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

using QRCoder;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    # region Layout

    /// <summary>
    /// Each call returns a new panel. Controls are added in label/input pairs, and their order in
    /// the StackPanel is their on-screen order from top to bottom.
    /// </summary>
    private Control BuildCaratteristicheDoloreEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        panel.Children.Add(new TextBlock { Text = "Sede" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("Location") });

        panel.Children.Add(new TextBlock { Text = "Irradiazione" });
        panel.Children.Add(new TextBox { [!TextBox.TextProperty] = new Binding("Irradiation") });

        panel.Children.Add(new TextBlock { Text = "Qualità" });
        // The item template ignores its parameters, so every option gets the same converter-backed
        // text block, bound to the option itself.
        panel.Children.Add(new ComboBox
        {
            [!ComboBox.ItemsSourceProperty] = new Binding("QualityOptions"),
            [!ComboBox.SelectedItemProperty] = new Binding("Quality"),
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildEnumItemText())
        });

        panel.Children.Add(new TextBlock { Text = "Intensità VAS (0-10)" });
        // Limits the spinner to the 0–10 range the label gives for VAS intensity.
        panel.Children.Add(new NumericUpDown
        {
            Minimum = 0,
            Maximum = 10,
            [!NumericUpDown.ValueProperty] = new Binding("VasIntensity")
        });

        panel.Children.Add(new TextBlock { Text = "Fattori aggravanti" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("AggravatingFactors"),
            AcceptsReturn = true,
            Height = 60
        });

        panel.Children.Add(new TextBlock { Text = "Fattori allevianti" });
        panel.Children.Add(new TextBox
        {
            [!TextBox.TextProperty] = new Binding("RelievingFactors"),
            AcceptsReturn = true,
            Height = 60
        });

        panel.Children.Add(new TextBlock { Text = "Andamento 24h", FontWeight = FontWeight.SemiBold });

        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("MorningStiffness"),
            Content = "Rigidità mattutina"
        });

        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("NightPain"),
            Content = "Dolore notturno"
        });

        panel.Children.Add(new CheckBox
        {
            [!CheckBox.IsCheckedProperty] = new Binding("WorseAtEnd"),
            Content = "Peggioramento serale"
        });

        return panel;
    }

    private Control BuildEnumItemText()
    {
        // A binding with no path targets the item's own DataContext, which here is the option.
        // FindResource searches from this view up to the application resources. If the key is
        // absent or the resource is not an IValueConverter, the as-cast yields null and default
        // text conversion is used.
        return new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding
            {
                Converter = this.FindResource("EnumConverter") as IValueConverter
            }
        };
    }

    /// <summary>
    /// Returns a new BodyChartView, with no bindings set here.
    /// </summary>
    private static Control BuildBodyChartEditor()
    {
        return new BodyChartView();
    }

    # endregion
}
