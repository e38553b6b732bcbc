/*
 * Builds in code the row shown for one resource in a list: the resource name, an "archived" label,
 * and an archive or restore button sharing the last column. The texts, visibility and command
 * parameter bind to the row's own data item (Name, IsArchived, Id). The button commands come
 * through CreateViewModelCommandBinding from an enclosing UserControl's DataContext, so the row
 * only acts when hosted inside a UserControl whose DataContext exposes those commands.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using FluentIcons.Avalonia;
using FluentIcons.Common;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments
{
    public partial class ResourceManagementView : UserControl
    {
        private static Control BuildResourceItem()
        {
            // The name column takes the leftover width, while the label and the button size to
            // their content.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
                Margin = new Thickness(8, 4, 8, 4)
            };

            var nameText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 13
            };
            Grid.SetColumn(nameText, 0);
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            grid.Children.Add(nameText);

            var archivedText = new TextBlock
            {
                Text = "Archiviato",
                FontSize = 11,
                Opacity = 0.6,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(archivedText, 1);
            archivedText.Bind(Visual.IsVisibleProperty, new Binding("IsArchived"));
            grid.Children.Add(archivedText);

            var archiveButton = new Button
            {
                Content = new SymbolIcon { Symbol = Symbol.Archive, FontSize = 14 }
            };
            Grid.SetColumn(archiveButton, 2);
            archiveButton.Bind(Button.CommandProperty, CreateViewModelCommandBinding("ArchiveResourceCommand"));
            // The command receives the row item's Id, not the item itself.
            archiveButton.Bind(Button.CommandParameterProperty, new Binding("Id"));
            // The "!" negates IsArchived, so this button and the restore button below, both placed
            // in column 2, never show together.
            archiveButton.Bind(Visual.IsVisibleProperty, new Binding("!IsArchived"));
            ToolTip.SetTip(archiveButton, "Archivia");
            grid.Children.Add(archiveButton);

            var restoreButton = new Button
            {
                Content = new SymbolIcon { Symbol = Symbol.ArrowUndo, FontSize = 14 }
            };
            Grid.SetColumn(restoreButton, 2);
            restoreButton.Bind(Button.CommandProperty, CreateViewModelCommandBinding("RestoreResourceCommand"));
            restoreButton.Bind(Button.CommandParameterProperty, new Binding("Id"));
            restoreButton.Bind(Visual.IsVisibleProperty, new Binding("IsArchived"));
            ToolTip.SetTip(restoreButton, "Ripristina");
            grid.Children.Add(restoreButton);

            return grid;
        }

        /// <summary>
        /// The row's DataContext is the item, so the path climbs to the nearest UserControl
        /// ancestor and reads the command from that control's DataContext; a nearer nested
        /// UserControl would be picked first.
        /// </summary>
        private static Binding CreateViewModelCommandBinding(string commandName)
        {
            return new Binding("DataContext." + commandName)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(UserControl)
                }
            };
        }
    }
}
