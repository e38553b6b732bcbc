/*
 * Builds, in code, the controls for family-history rows and for the allergies and intolerances
 * section of the patient file view. Each row's fields bind to the item that the hosting list gives
 * it as DataContext. Remove buttons look up their command on the enclosing list's owner and pass
 * the row item as the parameter. The allergy section binds a list to Allergies and uses
 * BuildAllergyRow as its item template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// Expects its DataContext to be a relative entry exposing Relationship, HealthStatus and
    /// CauseOfDeath.
    /// </summary>
    private static Control BuildFamilyHistoryRow()
    {
        var border = new Border();
        // Binding to the resource observable keeps the stroke in step with theme changes instead
        // of resolving the brush once.
        border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));
        border.BorderThickness = new Thickness(1, 1, 1, 1);
        border.CornerRadius = new CornerRadius(6, 6, 6, 6);
        border.Padding = new Thickness(8, 8, 8, 8);
        border.Margin = new Thickness(0, 0, 0, 6);

        // The Auto column takes the button's width, and the three text fields share the rest
        // equally.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*,Auto"),
            RowDefinitions = new RowDefinitions("Auto")
        };
        border.Child = grid;

        var relazione = new TextBox();
        grid.Children.Add(relazione);
        Grid.SetColumn(relazione, 0);
        relazione.Bind(TextBox.TextProperty, new Binding("Relationship"));
        relazione.PlaceholderText = "Relazione";

        var statoSalute = new TextBox();
        grid.Children.Add(statoSalute);
        Grid.SetColumn(statoSalute, 1);
        statoSalute.Bind(TextBox.TextProperty, new Binding("HealthStatus"));
        statoSalute.PlaceholderText = "Stato di salute";
        statoSalute.Margin = new Thickness(6, 0, 0, 0);

        var causaDecesso = new TextBox();
        grid.Children.Add(causaDecesso);
        Grid.SetColumn(causaDecesso, 2);
        causaDecesso.Bind(TextBox.TextProperty, new Binding("CauseOfDeath"));
        causaDecesso.PlaceholderText = "Causa decesso";
        causaDecesso.Margin = new Thickness(6, 0, 0, 0);

        var rimuovi = new Button();
        grid.Children.Add(rimuovi);
        Grid.SetColumn(rimuovi, 3);
        rimuovi.Content = "Rimuovi";
        rimuovi.Margin = new Thickness(6, 0, 0, 0);
        // The row's DataContext is the item, so the command comes from the DataContext of the
        // nearest ItemsControl ancestor.
        rimuovi.Bind(Button.CommandProperty, new Binding("DataContext.RemoveRelativeCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        });
        // A path-less binding passes the row's own item, telling the command which entry to
        // remove.
        rimuovi.Bind(Button.CommandParameterProperty, new Binding());

        return border;
    }

    private Control BuildAllergieIntolleranzeEditor()
    {
        var panel = new StackPanel { Spacing = 10 };

        var header = new TextBlock();
        panel.Children.Add(header);
        header.Text = "⚠ Allergie e intolleranze";
        header.FontWeight = FontWeight.SemiBold;
        // Uses the theme's critical brush, again tracked so it follows theme switches.
        header.Bind(TextBlock.ForegroundProperty, header.GetResourceObservable("SystemFillColorCriticalBrush"));

        var allergie = new ItemsControl();
        panel.Children.Add(allergie);
        allergie.Bind(ItemsControl.ItemsSourceProperty, new Binding("Allergies"));
        // Both template arguments are ignored, and each row reads its item through the inherited
        // DataContext.
        allergie.ItemTemplate = new FuncDataTemplate<AllergyRowViewModel>((_, _) => BuildAllergyRow());

        var aggiungi = new Button();
        panel.Children.Add(aggiungi);
        aggiungi.Content = "Aggiungi allergia/intolleranza";
        aggiungi.Bind(Button.CommandProperty, new Binding("AddAllergyCommand"));
        aggiungi.HorizontalAlignment = HorizontalAlignment.Left;

        return panel;
    }
}
