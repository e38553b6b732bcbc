/*
 * Builds, in code, two editor panels for the patient file detail view: one for the biomechanical
 * assessment and one for clinical red flags. Each panel is a vertical StackPanel of labels and
 * inputs. Every input binds by property-name path against the view's inherited DataContext. The
 * static helpers at the end create the repeated label, multiline text box and checkbox shapes.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private Control BuildValutazioneBiomeccanicaEditor()
    {
        var panel = new StackPanel { Spacing = 10d };

        panel.Children.Add(CreateLabel("Dominanza"));

        var dominance = new ComboBox();
        // The options list and the selected value come from separate paths, so a selection shows
        // only when the Dominance value equals one of the items in DominanceOptions.
        dominance.Bind(ItemsControl.ItemsSourceProperty, new Binding("DominanceOptions"));
        dominance.Bind(ComboBox.SelectedItemProperty, new Binding("Dominance"));
        dominance.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildEnumItemText());
        panel.Children.Add(dominance);

        panel.Children.Add(CreateLabel("Ausili (uno per riga)"));
        // AcceptsReturn lets the user enter one device per line, and the bound text holds those
        // newlines.
        panel.Children.Add(CreateMultilineTextBox("AssistiveDevicesText", 60d));

        panel.Children.Add(CreateLabel("Cambi recenti di attrezzatura"));
        panel.Children.Add(CreateMultilineTextBox("RecentEquipmentChanges", 60d));

        panel.Children.Add(CreateLabel("Note di mobilità"));
        panel.Children.Add(CreateMultilineTextBox("MobilityNotes", 60d));

        return panel;
    }

    private Control BuildRedFlagsEditor()
    {
        var panel = new StackPanel { Spacing = 10d };

        var title = new TextBlock
        {
            Text = "🚩 Red flags clinici",
            FontWeight = FontWeight.SemiBold,
        };
        // Binding to the resource observable keeps the title colour in step when the theme
        // resource changes.
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("SystemFillColorCriticalBrush"));
        panel.Children.Add(title);

        panel.Children.Add(CreateCheckBox("UnexplainedWeightLoss", "Perdita di peso inspiegata"));
        panel.Children.Add(CreateCheckBox("ConstantNightPain", "Dolore notturno costante"));
        panel.Children.Add(CreateCheckBox("Fever", "Febbre"));
        panel.Children.Add(CreateCheckBox("RecentTraumaElderly", "Trauma recente in paziente anziano"));
        panel.Children.Add(CreateCheckBox("ProlongedCorticosteroidUse", "Uso prolungato di corticosteroidi"));

        panel.Children.Add(CreateLabel("Altri red flags"));
        panel.Children.Add(CreateMultilineTextBox("OtherFlags", 80d));

        return panel;
    }

    private static TextBlock CreateLabel(string text)
    {
        return new TextBlock { Text = text };
    }

    private static TextBox CreateMultilineTextBox(string path, double height)
    {
        var textBox = new TextBox
        {
            AcceptsReturn = true,
            Height = height,
        };
        // TextBox.Text binds two-way by default, so edits flow back to the bound property.
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        return textBox;
    }

    private static CheckBox CreateCheckBox(string path, string content)
    {
        var checkBox = new CheckBox { Content = content };
        // IsChecked also binds two-way by default, so toggling a red flag updates the bound value.
        checkBox.Bind(CheckBox.IsCheckedProperty, new Binding(path));
        return checkBox;
    }
}
