using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

/// <summary>
/// <see href="https://learn.microsoft.com/it-it/dotnet/api/system.windows.controls.usercontrol?view=windowsdesktop-9.0#remarks">Documentation</see>
/// </summary>
public partial class ResourceManagementView : UserControl
{
    private const Symbol EditSymbol = Symbol.Edit;
    private const Symbol ArchiveSymbol = Symbol.Archive;
    private const Symbol RestoreSymbol = Symbol.ArrowUndo;

    /// <summary>
    /// Template of a single row of the resource list.
    /// </summary>
    private static readonly IDataTemplate ResourceRowTemplate =
        new FuncDataTemplate<object>((_, _) => BuildResourceRow());

    /// <summary>
    /// Template that shows only the name of an item.
    /// </summary>
    private static readonly IDataTemplate ResourceNameTemplate =
        new FuncDataTemplate<object>((_, _) => BuildResourceName());

    /// <summary>
    /// Builds a row with the resource name, the archived label and the edit, archive and restore buttons.
    /// </summary>
    private static Control BuildResourceRow()
    {
        // The first column takes the remaining width and pushes the label and buttons to the right
        // edge.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto,Auto"),
            Margin = new Thickness(8, 4)
        };

        var name = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 13
        };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        Grid.SetColumn(name, 0);
        grid.Children.Add(name);

        var archived = new TextBlock
        {
            Text = "Archiviato",
            FontSize = 11,
            Opacity = 0.6,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };
        // Visibility follows IsArchived directly, so an item without that property never shows the
        // label.
        archived.Bind(Visual.IsVisibleProperty, new Binding("IsArchived"));
        Grid.SetColumn(archived, 1);
        grid.Children.Add(archived);

        // Edit passes the whole row item (an empty Binding binds to the DataContext itself), while
        // archive and restore pass only its Id.
        grid.Children.Add(CreateActionButton(2, "StartEditProviderCommand", new Binding(), "!IsArchived", "Modifica", EditSymbol));
        grid.Children.Add(CreateActionButton(3, "ArchiveResourceCommand", new Binding("Id"), "!IsArchived", "Archivia", ArchiveSymbol));
        // Shares column 3 with the archive button; the opposite visibility bindings on IsArchived
        // mean only one of the two is ever shown in a row.
        grid.Children.Add(CreateActionButton(3, "RestoreResourceCommand", new Binding("Id"), "IsArchived", "Ripristina", RestoreSymbol));

        var panel = new StackPanel();
        panel.Children.Add(grid);
        return panel;
    }

    /// <summary>
    /// Builds a button bound to a command of the view model of the hosting view.
    /// </summary>
    private static Button CreateActionButton(int column, string commandName, Binding commandParameter, string visibilityPath, string tip, Symbol symbol)
    {
        var button = new Button
        {
            Content = new SymbolIcon
            {
                Symbol = symbol,
                FontSize = 14
            }
        };
        Grid.SetColumn(button, column);
        // Row templates get the item as DataContext, so commands are looked up on the DataContext
        // of the nearest UserControl ancestor; if that view model lacks the named property, the
        // button has no command and does nothing.
        button.Bind(Button.CommandProperty, new Binding("DataContext." + commandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        });
        button.Bind(Button.CommandParameterProperty, commandParameter);
        // A leading "!" in the path negates the bound boolean, so "!IsArchived" shows the button
        // only for active resources.
        button.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        ToolTip.SetTip(button, tip);
        return button;
    }

    /// <summary>
    /// Builds a text block with the name of the item.
    /// </summary>
    private static Control BuildResourceName()
    {
        var text = new TextBlock();
        // This template reads DisplayName, not Name as the row template does.
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        return text;
    }
}
