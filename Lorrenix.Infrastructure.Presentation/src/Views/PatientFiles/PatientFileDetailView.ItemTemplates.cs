/*
 * Builds, in code, two list-item cards. Each is a bordered panel with a date picker above a
 * three-column row holding two text boxes and a remove button. Field bindings resolve against the
 * item's own DataContext. The button's command is instead read from the DataContext of the nearest
 * ItemsControl, and it receives the item as its parameter. Each call creates new controls, so no
 * state is shared between calls or items.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using System;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView: UserControl
{
    private static partial class ItemTemplates
    {
        /// <summary>
        /// Creates a new control tree on every call, so no control instance is shared between list
        /// entries.
        /// </summary>
        public static object BuildStudioItem(IServiceProvider serviceProvider)
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                CornerRadius = new CornerRadius(6, 6, 6, 6),
                Padding = new Thickness(8, 8, 8, 8),
                Margin = new Thickness(0, 0, 0, 6)
            };
            // Binding to the resource observable, rather than reading the brush once, lets the
            // stroke follow later changes to that resource. The key resolves once the border sits
            // in a tree that provides it.
            border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));

            var panel = new StackPanel { Spacing = 6 };
            border.Child = panel;

            var datePicker = new DatePicker();
            panel.Children.Add(datePicker);
            // The relative path "Date" resolves against the item the hosting ItemsControl assigns
            // as this card's DataContext.
            datePicker.Bind(DatePicker.SelectedDateProperty, new Binding("Date"));

            // The two text columns split the leftover width equally, and the button takes only its
            // own width. For example, 400 px with an 80 px button leaves 160 px per text column
            // before margins.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,Auto") };
            panel.Children.Add(grid);

            var descrizioneBox = new TextBox();
            grid.Children.Add(descrizioneBox);
            Grid.SetColumn(descrizioneBox, 0);
            descrizioneBox.Bind(TextBox.TextProperty, new Binding("Description"));
            descrizioneBox.PlaceholderText = "Descrizione";

            var meccanicaBox = new TextBox();
            grid.Children.Add(meccanicaBox);
            Grid.SetColumn(meccanicaBox, 1);
            meccanicaBox.Bind(TextBox.TextProperty, new Binding("Mechanism"));
            meccanicaBox.PlaceholderText = "Meccanica";
            // A left margin on later columns only keeps the first box flush with the card edge.
            meccanicaBox.Margin = new Thickness(6, 0, 0, 0);

            var rimuoviButton = new Button();
            grid.Children.Add(rimuoviButton);
            Grid.SetColumn(rimuoviButton, 2);
            rimuoviButton.Content = "Rimuovi";
            rimuoviButton.Margin = new Thickness(6, 0, 0, 0);
            // The card's DataContext is the entry, not its owner. So the path walks the logical
            // tree up to the ItemsControl and reads the command from that control's DataContext.
            // With no such ancestor the binding finds no source, and no command is set.
            rimuoviButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveTraumaCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl),
                    Tree = TreeType.Logical
                }
            });
            // An empty binding yields the DataContext itself, so the command receives exactly the
            // entry this card shows.
            rimuoviButton.Bind(Button.CommandParameterProperty, new Binding());

            return border;
        }

        /// <summary>
        /// Same layout as the other builder but with different fields and command, so a change to
        /// one card's layout has to be made to both.
        /// </summary>
        public static object BuildVisitaItem(IServiceProvider serviceProvider)
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                CornerRadius = new CornerRadius(6, 6, 6, 6),
                Padding = new Thickness(8, 8, 8, 8),
                Margin = new Thickness(0, 0, 0, 6)
            };
            border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));

            var panel = new StackPanel { Spacing = 6 };
            border.Child = panel;

            var datePicker = new DatePicker();
            panel.Children.Add(datePicker);
            datePicker.Bind(DatePicker.SelectedDateProperty, new Binding("Date"));

            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,Auto") };
            panel.Children.Add(grid);

            var tipoBox = new TextBox();
            grid.Children.Add(tipoBox);
            Grid.SetColumn(tipoBox, 0);
            tipoBox.Bind(TextBox.TextProperty, new Binding("Type"));
            tipoBox.PlaceholderText = "Tipo";

            var esitoBox = new TextBox();
            grid.Children.Add(esitoBox);
            Grid.SetColumn(esitoBox, 1);
            esitoBox.Bind(TextBox.TextProperty, new Binding("Findings"));
            esitoBox.PlaceholderText = "Esito";
            esitoBox.Margin = new Thickness(6, 0, 0, 0);

            var rimuoviButton = new Button();
            grid.Children.Add(rimuoviButton);
            Grid.SetColumn(rimuoviButton, 2);
            rimuoviButton.Content = "Rimuovi";
            rimuoviButton.Margin = new Thickness(6, 0, 0, 0);
            // Uses the same ancestor lookup as above, because the remove command lives on the
            // owning view model rather than on the entry.
            rimuoviButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveRelatedExamCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl),
                    Tree = TreeType.Logical
                }
            });
            rimuoviButton.Bind(Button.CommandParameterProperty, new Binding());

            return border;
        }
    }
}
