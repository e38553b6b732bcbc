using Avalonia;
using Avalonia.Controls;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    // ─── Anamnesi: Patologiche Remote ──────────────────────────
    private static Control CreatePatologicaRemotaRow()
    {
        // Every binding path here resolves against the row's DataContext, so each item must expose
        // Data, Tipo and Complicanze.
        var data = new DatePicker();
        data.Bind(DatePicker.SelectedDateProperty, new Avalonia.Data.Binding("Data"));

        var tipo = new TextBox { PlaceholderText = "Tipo" };
        tipo.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Tipo"));

        // The 6-unit left margin separates this field from the first; the remove button uses the
        // same gap.
        var complicanze = new TextBox { PlaceholderText = "Complicanze", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        complicanze.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Complicanze"));

        var rimuovi = CreateRimuoviButton();

        // The two star columns split the leftover width equally between the text fields. The auto
        // column keeps the button at its natural width.
        var riga = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Auto },
            },
        };
        riga.Children.Add(tipo);
        Grid.SetColumn(tipo, 0);

        riga.Children.Add(complicanze);
        Grid.SetColumn(complicanze, 1);

        riga.Children.Add(rimuovi);
        Grid.SetColumn(rimuovi, 2);

        // The date sits above the grid, so both row kinds share one card layout.
        return CreateRowCard(data, riga);
    }

    private static Control CreateDescrizioneMeccanicaRow()
    {
        // The same layout as the illness row, bound instead to Data, Descrizione and Meccanica.
        var data = new DatePicker();
        data.Bind(DatePicker.SelectedDateProperty, new Avalonia.Data.Binding("Data"));

        var descrizione = new TextBox { PlaceholderText = "Descrizione" };
        descrizione.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Descrizione"));

        var meccanica = new TextBox { PlaceholderText = "Meccanica", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        meccanica.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Meccanica"));

        var rimuovi = CreateRimuoviButton();

        var riga = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Auto },
            },
        };
        riga.Children.Add(descrizione);
        Grid.SetColumn(descrizione, 0);

        riga.Children.Add(meccanica);
        Grid.SetColumn(meccanica, 1);

        riga.Children.Add(rimuovi);
        Grid.SetColumn(rimuovi, 2);

        return CreateRowCard(data, riga);
    }

    private static Button CreateRimuoviButton()
    {
        var rimuovi = new Button { Content = "Rimuovi", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        rimuovi.Bind(Button.CommandProperty,
            new Avalonia.Data.Binding { RelativeSource = new Avalonia.Data.RelativeSource(Avalonia.Data.RelativeSourceMode.FindAncestor) { AncestorType = typeof(AnamnesiPatologicaRemotaEditorViewModel) }, Path = "RemoveCommand" });
        // An empty binding passes the row's own DataContext, the entry itself, as the command
        // parameter, so the remove command knows which entry to drop.
        rimuovi.Bind(Button.CommandParameterProperty, new Avalonia.Data.Binding());
        return rimuovi;
    }

    private static Border CreateRowCard(DatePicker data, Grid riga)
    {
        // A spacing of 6 between the date and the fields matches the gaps used inside the row.
        var contenuto = new StackPanel { Spacing = 6 };
        contenuto.Children.Add(data);
        contenuto.Children.Add(riga);

        var card = new Border
        {
            BorderThickness = new Avalonia.Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Avalonia.Thickness(8),
            Margin = new Avalonia.Thickness(0, 0, 0, 6),
            Child = contenuto
        };
        // A resource observable rather than a one-time lookup lets the border brush follow theme
        // or resource changes after the card is built.
        card.Bind(Border.BorderBrushProperty, card.GetResourceObservable("CardStrokeColorDefaultBrush"));
        return card;
    }
}
