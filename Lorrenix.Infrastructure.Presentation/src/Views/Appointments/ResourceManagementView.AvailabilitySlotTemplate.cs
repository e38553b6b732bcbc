/*
 * Builds, in code, the visual trees used as item templates for availability slots and for plain
 * messages. Each builder is a static factory that takes a service provider and returns a new,
 * unattached control. Its bindings resolve against whatever DataContext the control later
 * receives. The slot builder lays out a card with the day, a time range and a remove button; the
 * message builder returns a single bound text block.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using FluentIcons.Avalonia;
using FluentIcons.Common;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments
{
    public partial class ResourceManagementView : UserControl
    {
        private partial class AvailabilitySlotTemplates
        {
            public static object BuildAvailabilitySlot(IServiceProvider param)
            {
                Border border = new Border();
                // Brushes come from resource lookups rather than fixed values, so the card follows
                // the resources of the tree it is attached to and updates if those resources
                // change.
                border.Bind(Border.BackgroundProperty, border.GetResourceObservable("CardBackgroundFillColorDefaultBrush"));
                border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                border.CornerRadius = new CornerRadius(4, 4, 4, 4);
                border.Padding = new Thickness(8, 4, 8, 4);
                border.Margin = new Thickness(0, 0, 0, 4);

                Grid grid = new Grid();
                border.Child = grid;
                // Four columns: the day label at a fixed 60 px, an 8 px gap, the time range taking
                // all remaining width, and the button sized to its content. With a 300 px card, 2
                // px of border and 16 px of padding leave 282 px, so the time column gets 214 px
                // minus the button width.
                ColumnDefinitions columns = new ColumnDefinitions();
                columns.Add(new ColumnDefinition(new GridLength(60, GridUnitType.Pixel)));
                columns.Add(new ColumnDefinition(new GridLength(8, GridUnitType.Pixel)));
                columns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                grid.ColumnDefinitions = columns;

                TextBlock nameText = new TextBlock();
                grid.Children.Add(nameText);
                Grid.SetColumn(nameText, 0);
                nameText.Bind(TextBlock.TextProperty, new Binding("Day"));
                nameText.FontWeight = FontWeight.SemiBold;
                nameText.FontSize = 13;
                nameText.VerticalAlignment = VerticalAlignment.Center;

                TextBlock timeText = new TextBlock();
                grid.Children.Add(timeText);
                Grid.SetColumn(timeText, 2);
                timeText.FontSize = 13;
                timeText.VerticalAlignment = VerticalAlignment.Center;

                // The text is built from inlines so From and To each keep their own binding; with
                // From 09:00 and To 17:00 it reads 09:00 – 17:00.
                Run fromRun = new Run();
                fromRun.Bind(Run.TextProperty, new Binding("From"));
                timeText.Inlines.Add(fromRun);
                timeText.Inlines.Add(" ");
                timeText.Inlines.Add(new Run { Text = "–" });
                timeText.Inlines.Add(" ");

                Run toRun = new Run();
                toRun.Bind(Run.TextProperty, new Binding("To"));
                timeText.Inlines.Add(toRun);

                Button removeButton = new Button();
                grid.Children.Add(removeButton);
                Grid.SetColumn(removeButton, 3);
                // RelativeSource Self starts the path at the button itself, so DataContext is the
                // inherited item and RemoveCommand is looked up on that same item rather than on a
                // parent.
                removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveCommand")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self)
                });
                removeButton.Background = new ImmutableSolidColorBrush(16777215u);
                removeButton.BorderThickness = new Thickness(0, 0, 0, 0);
                removeButton.Padding = new Thickness(4, 4, 4, 4);

                SymbolIcon removeIcon = new SymbolIcon();
                removeButton.Content = removeIcon;
                removeIcon.Symbol = Symbol.Delete;
                removeIcon.FontSize = 12;
                // The icon colour is also bound to a resource, so it tracks the critical brush of
                // the current resources.
                removeIcon.Bind(TemplatedControl.ForegroundProperty, removeIcon.GetResourceObservable("SystemFillColorCriticalBrush"));

                return border;
            }

            public static object BuildMessageText(IServiceProvider param)
            {
                // Text binds to Message on the inherited DataContext.
                TextBlock messageText = new TextBlock();
                messageText.Bind(TextBlock.TextProperty, new Binding("Message"));
                return messageText;
            }
        }
    }
}
