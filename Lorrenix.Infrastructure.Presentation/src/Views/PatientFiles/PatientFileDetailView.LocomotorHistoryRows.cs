/*
 * Builds in code the item rows for two locomotor history lists: previous episodes and orthopedic
 * surgeries. Each row binds its fields to properties of the item it displays. Each remove button
 * climbs to the enclosing ItemsControl to call that list's remove command, passing the item
 * itself. Neither method sets a data context, so the bindings resolve only once the row sits
 * inside an ItemsControl whose items supply it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Riga di un episodio dell'anamnesi locomotore: descrizione e pulsante di rimozione.
    /// </summary>
    private Control BuildEpisodioRow()
    {
        // The star column lets the description fill the width, and the auto column sizes to the
        // button. The bottom margin separates consecutive episodes.
        Grid righe = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            Margin = new Thickness(0, 0, 0, 6)
        };
        TextBox descrizioneBox = new TextBox
        {
            PlaceholderText = "Descrizione episodio",
            [!TextBox.TextProperty] = new Binding("Description")
        };
        Grid.SetColumn(descrizioneBox, 0);
        righe.Children.Add(descrizioneBox);
        // The row's own DataContext is the episode, which lacks the command, so the binding reads
        // DataContext from the nearest ItemsControl ancestor instead. The empty binding passes the
        // episode as the parameter, telling the command which entry to drop.
        Button rimuovi = new Button
        {
            Content = "Rimuovi",
            Margin = new Thickness(6, 0, 0, 0),
            [!Button.CommandProperty] = new Binding("DataContext.RemovePreviousEpisodeCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl)
                }
            },
            [!Button.CommandParameterProperty] = new Binding()
        };
        Grid.SetColumn(rimuovi, 1);
        righe.Children.Add(rimuovi);

        return righe;
    }

    /// <summary>
    /// Voce dell'anamnesi locomotore: data, tipo, complicanze e pulsante di rimozione.
    /// </summary>
    private Control BuildVoceLocomotoreItem()
    {
        // The two star columns split the remaining width equally between type and complications,
        // and the auto column holds the button.
        Grid riga = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        TextBox tipoBox = new TextBox
        {
            PlaceholderText = "Tipo",
            [!TextBox.TextProperty] = new Binding("Type")
        };
        Grid.SetColumn(tipoBox, 0);
        riga.Children.Add(tipoBox);
        TextBox complicanzeBox = new TextBox
        {
            PlaceholderText = "Complicanze",
            Margin = new Thickness(6, 0, 0, 0),
            [!TextBox.TextProperty] = new Binding("Complications")
        };
        Grid.SetColumn(complicanzeBox, 1);
        riga.Children.Add(complicanzeBox);
        // This uses the same ancestor lookup as the episode row, but it targets
        // RemoveOrthopedicSurgeryCommand with the surgery item as parameter.
        Button rimuoviVoce = new Button
        {
            Content = "Rimuovi",
            Margin = new Thickness(6, 0, 0, 0),
            [!Button.CommandProperty] = new Binding("DataContext.RemoveOrthopedicSurgeryCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl)
                }
            },
            [!Button.CommandParameterProperty] = new Binding()
        };
        Grid.SetColumn(rimuoviVoce, 2);
        riga.Children.Add(rimuoviVoce);

        // The card stacks the date picker above the type, complications and remove row.
        Border scheda = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(8),
            Margin = new Thickness(0, 0, 0, 6),
            Child = new StackPanel
            {
                Spacing = 6,
                Children =
                {
                    new DatePicker
                    {
                        [!DatePicker.SelectedDateProperty] = new Binding("Date")
                    },
                    riga
                }
            }
        };
        // Binding to the resource observable, rather than assigning a brush once, lets the stroke
        // follow later resource changes. The lookup starts from the border's place in the visual
        // tree.
        scheda.Bind(Border.BorderBrushProperty, scheda.GetResourceObservable("CardStrokeColorDefaultBrush"));

        // The card, not the inner grid, becomes the item's root control.
        return scheda;
    }
}
