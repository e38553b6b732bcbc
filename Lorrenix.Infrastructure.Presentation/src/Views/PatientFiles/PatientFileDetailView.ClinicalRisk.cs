/*
 * Builds the clinical risk editor section in code: a titled stack of three risk-level combo boxes
 * and two multiline text boxes, each bound by property path to the view's DataContext. Every combo
 * box lists the DataContext's RiskOptions and shows each item through a converter found by
 * resource key, first in this control's scope, then in the application's.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private Control BuildRischioClinicoEditor()
    {
        var panel = new StackPanel { Spacing = 12 };

        var title = new TextBlock
        {
            Text = "☣ Rischio clinico — valutazione obbligatoria",
            FontWeight = FontWeight.SemiBold
        };
        // Binding to the resource observable, instead of reading the brush once, keeps the title
        // colour in step with theme changes.
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("SystemFillColorCriticalBrush"));
        panel.Children.Add(title);

        panel.Children.Add(new TextBlock { Text = "Ideazione suicidaria" });
        panel.Children.Add(CreateRiskLevelComboBox("SuicidalIdeation"));

        panel.Children.Add(new TextBlock { Text = "Rischio autolesivo" });
        panel.Children.Add(CreateRiskLevelComboBox("SelfHarmRisk"));

        panel.Children.Add(new TextBlock { Text = "Rischio etero-aggressivo" });
        panel.Children.Add(CreateRiskLevelComboBox("HeteroAggressionRisk"));

        panel.Children.Add(new TextBlock
        {
            Text = "Piano di sicurezza",
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(CreateMultilineTextBox("SafetyPlan", 100));

        panel.Children.Add(new TextBlock { Text = "Note di valutazione" });
        panel.Children.Add(CreateMultilineTextBox("AssessmentNotes", 80));

        return panel;
    }

    private ComboBox CreateRiskLevelComboBox(string selectedItemPath)
    {
        var comboBox = new ComboBox
        {
            ItemTemplate = new FuncDataTemplate<object>((_, _) =>
            {
                var text = new TextBlock();
                // A Binding with no path targets the item itself, so the converter receives the
                // option value and returns the text shown.
                text.Bind(TextBlock.TextProperty, new Binding { Converter = FindEnumConverter() });
                return text;
            })
        };
        comboBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("RiskOptions"));
        // All three combo boxes share RiskOptions, but each writes the chosen option to the
        // property its path names.
        comboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding(selectedItemPath));
        return comboBox;
    }

    private IValueConverter? FindEnumConverter()
    {
        if (this.TryFindResource("EnumConverter", out var resource) && resource is IValueConverter converter)
            return converter;

        // This fallback runs only when the local lookup fails, and it yields null if there is no
        // current application or the resource is not a converter.
        return Avalonia.Application.Current?.FindResource("EnumConverter") as IValueConverter;
    }
}
