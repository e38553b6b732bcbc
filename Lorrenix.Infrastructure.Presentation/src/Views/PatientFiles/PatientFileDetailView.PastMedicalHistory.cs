/*
 * Builds the patient file's past-history editor in code: lists of surgeries, traumas and chronic
 * conditions, each followed by an add button, and a multi-line box for past medications. Each list
 * binds by name to a collection on the current DataContext and builds one control per item.
 * Surgery and trauma rows are bordered cards with a date picker above a three-column grid. Their
 * remove buttons climb to the enclosing ItemsControl to find the editor's command and send their
 * own item as its parameter, so these rows only work inside a list made by CreateRowList.
 */
using Avalonia;
using Avalonia.Controls;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    // ─── Anamnesi: Patologiche Remote ──────────────────────────
    private static Control CreatePatologicaRemotaRow()
    {
        // Inside a row the DataContext is the collection item, so "Date" resolves on that item and
        // not on the editor.
        var data = new DatePicker();
        data.Bind(DatePicker.SelectedDateProperty, new Avalonia.Data.Binding("Date"));

        var tipo = new TextBox { PlaceholderText = "Tipo" };
        tipo.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Type"));

        var complicanze = new TextBox { PlaceholderText = "Complicanze", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        complicanze.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Complications"));

        var rimuovi = CreateRimuoviButton("RemoveSurgeryCommand");

        // The two star columns split the width left after the Auto column: a 400-pixel grid with
        // an 80-pixel button leaves 320, so 160 each.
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

        // The date picker sits above the grid because CreateRowCard stacks them vertically.
        return CreateRowCard(data, riga);
    }

    private static Control CreateDescrizioneMeccanicaRow()
    {
        var data = new DatePicker();
        data.Bind(DatePicker.SelectedDateProperty, new Avalonia.Data.Binding("Date"));

        var descrizione = new TextBox { PlaceholderText = "Descrizione" };
        descrizione.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Description"));

        var meccanica = new TextBox { PlaceholderText = "Meccanica", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        meccanica.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("Mechanism"));

        var rimuovi = CreateRimuoviButton("RemoveTraumaCommand");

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

    private static Button CreateRimuoviButton(string commandPath)
    {
        var rimuovi = new Button { Content = "Rimuovi", Margin = new Avalonia.Thickness(6, 0, 0, 0) };
        // The row's own DataContext is the item, which has no remove command, so the binding walks
        // up to the nearest ItemsControl, the list from CreateRowList, and reads the command from
        // that list's DataContext.
        rimuovi.Bind(Button.CommandProperty,
            new Avalonia.Data.Binding { RelativeSource = new Avalonia.Data.RelativeSource(Avalonia.Data.RelativeSourceMode.FindAncestor) { AncestorType = typeof(ItemsControl) }, Path = "DataContext." + commandPath });
        // A Binding with no path yields the row's DataContext, so the command receives the exact
        // item to remove.
        rimuovi.Bind(Button.CommandParameterProperty, new Avalonia.Data.Binding());
        return rimuovi;
    }

    private static Border CreateRowCard(DatePicker data, Grid riga)
    {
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
        // The border colour follows the resource observable, so it changes when the resource value
        // changes.
        card.Bind(Border.BorderBrushProperty, card.GetResourceObservable("CardStrokeColorDefaultBrush"));
        return card;
    }

    private static Control BuildAnamnesiPatologicaRemotaEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        panel.Children.Add(new TextBlock { Text = "Interventi chirurgici" });
        // The template ignores both of its arguments; each row's bindings find their item through
        // the DataContext set by the ItemsControl.
        panel.Children.Add(CreateRowList("Surgeries", (_, _) => CreatePatologicaRemotaRow()));
        panel.Children.Add(CreateAddButton("Aggiungi intervento", "AddSurgeryCommand"));

        panel.Children.Add(new TextBlock { Text = "Traumi" });
        panel.Children.Add(CreateRowList("Traumas", (_, _) => CreateDescrizioneMeccanicaRow()));
        panel.Children.Add(CreateAddButton("Aggiungi trauma", "AddTraumaCommand"));

        panel.Children.Add(new TextBlock { Text = "Patologie croniche" });
        // Chronic condition rows come from a separate editor view, so their layout is defined
        // there and not by CreateRowCard.
        panel.Children.Add(CreateRowList("ChronicConditions", (_, _) => new Editors.AnamnesiPatologicaRemotaEditorView()));
        panel.Children.Add(CreateAddButton("Aggiungi patologia", "AddChronicConditionCommand"));

        panel.Children.Add(new TextBlock { Text = "Farmaci assunti in passato" });
        // AcceptsReturn lets Enter add new lines, and the fixed height of 60 keeps the box from
        // growing with its text.
        var farmaci = new TextBox { AcceptsReturn = true, Height = 60 };
        farmaci.Bind(TextBox.TextProperty, new Avalonia.Data.Binding("PreviousMedications"));
        panel.Children.Add(farmaci);

        return panel;
    }

    private static ItemsControl CreateRowList(string itemsPath, Func<object?, INameScope, Control> buildRow)
    {
        // FuncDataTemplate<object> matches every item, so any item in the bound collection gets a
        // row from buildRow.
        var list = new ItemsControl { ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<object>(buildRow) };
        list.Bind(ItemsControl.ItemsSourceProperty, new Avalonia.Data.Binding(itemsPath));
        return list;
    }

    private static Button CreateAddButton(string text, string commandPath)
    {
        var aggiungi = new Button { Content = text, HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left };
        // This command path is read from the button's inherited DataContext, which is the editor,
        // so no ancestor lookup is needed as it is for the remove buttons.
        aggiungi.Bind(Button.CommandProperty, new Avalonia.Data.Binding(commandPath));
        return aggiungi;
    }
}
