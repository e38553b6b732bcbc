/*
 * Builds, in code, the data templates the patient-files view uses to show a name with its detail,
 * a file entry, an enum value and an empty-state placeholder. Each property creates a new
 * FuncDataTemplate every time it is read. Each template's factory ignores its arguments and builds
 * fresh controls whose bindings resolve against the DataContext the host gives each item. Text
 * colours come from resource observables, so they follow theme changes.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

/// <summary>
/// View dedicata all'area Cartelle cliniche.
/// </summary>
public partial class PatientFilesView : UserControl
{
    /// <summary>
    /// Shows "Name (Detail)" as four runs in one TextBlock; the literal parentheses remain even
    /// when Detail is null or empty.
    /// </summary>
    private FuncDataTemplate<object> NameWithDetailTemplate => new((_, _) =>
    {
        var textBlock = new TextBlock();

        var name = new Run();
        name.Bind(Run.TextProperty, new Binding("Name"));
        textBlock.Inlines!.Add(name);

        textBlock.Inlines.Add(new Run { Text = " (" });

        var detail = new Run();
        detail.Bind(Run.TextProperty, new Binding("Detail"));
        textBlock.Inlines.Add(detail);

        textBlock.Inlines.Add(new Run { Text = ")" });

        return textBlock;
    });

    private FuncDataTemplate<object> FileItemTemplate => new((_, _) =>
    {
        var panel = new StackPanel
        {
            Margin = new Avalonia.Thickness(4, 2, 4, 2),
        };

        var title = new TextBlock
        {
            FontWeight = FontWeight.Medium,
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        panel.Children.Add(title);

        var updated = new TextBlock
        {
            FontSize = 11,
        };
        // Formats UpdatedAt after the label as a two-digit day and month, a four-digit year and a
        // 24-hour time; OneWay means the text never writes back to the item.
        updated.Bind(TextBlock.TextProperty, new Binding("UpdatedAt")
        {
            StringFormat = "Aggiornato: {0:dd/MM/yyyy HH:mm}",
            Mode = BindingMode.OneWay,
        });
        // Taking the brush from an observable rather than a one-time lookup keeps the secondary
        // colour in step with theme switches.
        updated.Bind(TextBlock.ForegroundProperty, updated.GetResourceObservable("TextFillColorSecondaryBrush"));
        panel.Children.Add(updated);

        return panel;
    });

    private FuncDataTemplate<object> EnumTextTemplate => new((_, _) =>
    {
        var textBlock = new TextBlock();
        // A binding with no path binds to the item itself. The converter is looked up in this
        // view's resources each time the template builds, and the as-cast leaves it null if the
        // resource is missing or is not a converter.
        textBlock.Bind(TextBlock.TextProperty, new Binding
        {
            Converter = this.FindResource("EnumConverter") as IValueConverter,
        });
        return textBlock;
    });

    private FuncDataTemplate<object> EmptyStateTemplate => new((_, _) =>
    {
        var border = new Border
        {
            Padding = new Avalonia.Thickness(40, 40, 40, 40),
        };

        var panel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 10,
        };
        border.Child = panel;

        var icon = new SymbolIcon
        {
            Symbol = Symbol.FolderOpen,
            FontSize = 48,
        };
        // The icon takes the tertiary text brush and the message below it the secondary one.
        icon.Bind(TemplatedControl.ForegroundProperty, icon.GetResourceObservable("TextFillColorTertiaryBrush"));
        panel.Children.Add(icon);

        var message = new TextBlock
        {
            Text = "Seleziona un paziente e apri (o crea) una cartella clinica",
            TextAlignment = TextAlignment.Center,
        };
        message.Bind(TextBlock.ForegroundProperty, message.GetResourceObservable("TextFillColorSecondaryBrush"));
        panel.Children.Add(message);

        return border;
    });
}
