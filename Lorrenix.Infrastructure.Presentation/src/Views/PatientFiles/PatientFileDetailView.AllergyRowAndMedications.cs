/*
 * Builds, in code rather than markup, the allergy row and the ongoing-medications editor for the
 * patient file detail view. Each builder returns a new control tree whose inputs bind by property
 * name to whatever DataContext the tree receives, so one builder serves every item a list
 * templates. Row controls reach list-level members, such as the category options and the remove
 * commands, by walking up to an ancestor ItemsControl and binding against its DataContext. Remove
 * buttons pass their own row item as the command parameter. BuildTerapiaFarmacologicaEditor uses
 * BuildMedicationRow as the item template for its medication list.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using System;
namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private Control BuildAllergyRow()
    {
        var border = new Border
        {
            BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
            CornerRadius = new CornerRadius(6.0, 6.0, 6.0, 6.0),
            Padding = new Thickness(8.0, 8.0, 8.0, 8.0),
            Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
        };
        // Binding through a resource observable rather than assigning the brush once lets the
        // border colour follow a later change of the resource, such as a theme switch.
        border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));

        // The columns hold, in order, the allergen, a category combo fixed at 180 wide, the
        // severity, the reaction and the remove button, which is sized to its content.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,180,*,*,Auto"),
            RowDefinitions = new RowDefinitions("Auto")
        };
        border.Child = grid;

        var allergenBox = new TextBox
        {
            PlaceholderText = "Allergene"
        };
        Grid.SetColumn(allergenBox, 0);
        allergenBox.Bind(TextBox.TextProperty, new Binding("Allergen"));
        grid.Children.Add(allergenBox);

        var typeCombo = new ComboBox
        {
            Margin = new Thickness(6.0, 0.0, 0.0, 0.0),
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildAllergyTypeItem())
        };
        Grid.SetColumn(typeCombo, 1);
        // The options come from the enclosing list's DataContext, not from the row item, so every
        // row shares one option collection.
        typeCombo.Bind(ItemsControl.ItemsSourceProperty, new Binding("DataContext.CategoryOptions")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        });
        // SelectedItem writes the chosen option straight into the row's Category, so the option
        // values must be of the same kind as Category for a stored value to show as selected.
        typeCombo.Bind(ComboBox.SelectedItemProperty, new Binding("Category"));
        grid.Children.Add(typeCombo);

        var severityBox = new TextBox
        {
            PlaceholderText = "Severità",
            Margin = new Thickness(6.0, 0.0, 0.0, 0.0)
        };
        Grid.SetColumn(severityBox, 2);
        severityBox.Bind(TextBox.TextProperty, new Binding("Severity"));
        grid.Children.Add(severityBox);

        var reactionBox = new TextBox
        {
            PlaceholderText = "Reazione",
            Margin = new Thickness(6.0, 0.0, 0.0, 0.0)
        };
        Grid.SetColumn(reactionBox, 3);
        reactionBox.Bind(TextBox.TextProperty, new Binding("Reaction"));
        grid.Children.Add(reactionBox);

        var removeButton = new Button
        {
            Content = "Rimuovi",
            Margin = new Thickness(6.0, 0.0, 0.0, 0.0)
        };
        Grid.SetColumn(removeButton, 4);
        removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveAllergyCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        });
        // A binding with no path yields the row's own DataContext, so the command receives the
        // allergy item to remove.
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        grid.Children.Add(removeButton);

        return border;
    }

    private Control BuildAllergyTypeItem()
    {
        var textBlock = new TextBlock();
        // The empty path binds the option value itself, and the converter turns it into display
        // text. The `as` cast gives null if the resource is missing or is not an IValueConverter.
        textBlock.Bind(TextBlock.TextProperty, new Binding
        {
            Converter = this.FindResource("EnumConverter") as IValueConverter
        });
        return textBlock;
    }

    private Control BuildTerapiaFarmacologicaEditor()
    {
        var stackPanel = new StackPanel
        {
            Spacing = 10.0
        };

        stackPanel.Children.Add(new TextBlock
        {
            Text = "Farmaci in corso",
            FontWeight = FontWeight.SemiBold
        });

        var medicationsList = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<MedicationRowViewModel>((_, _) => BuildMedicationRow())
        };
        // Medications and AddMedicationCommand are resolved against the editor's DataContext,
        // while each generated row gets one medication item as its own context.
        medicationsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Medications"));
        stackPanel.Children.Add(medicationsList);

        var addButton = new Button
        {
            Content = "Aggiungi farmaco",
            HorizontalAlignment = HorizontalAlignment.Left
        };
        addButton.Bind(Button.CommandProperty, new Binding("AddMedicationCommand"));
        stackPanel.Children.Add(addButton);

        return stackPanel;
    }

    /// <summary>
    /// This method is static because, unlike the allergy row, it looks up no resources on the view.
    /// </summary>
    private static Control BuildMedicationRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*,Auto,Auto"),
            Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
        };

        // Without Grid.SetColumn the drug box stays in the default column 0.
        var drugBox = new TextBox { PlaceholderText = "Farmaco" };
        drugBox.Bind(TextBox.TextProperty, new Binding("Drug"));
        grid.Children.Add(drugBox);

        var dosageBox = new TextBox { PlaceholderText = "Dosaggio", Margin = new Thickness(6.0, 0.0, 0.0, 0.0) };
        Grid.SetColumn(dosageBox, 1);
        dosageBox.Bind(TextBox.TextProperty, new Binding("Dosage"));
        grid.Children.Add(dosageBox);

        var posologyBox = new TextBox { PlaceholderText = "Posologia", Margin = new Thickness(6.0, 0.0, 0.0, 0.0) };
        Grid.SetColumn(posologyBox, 2);
        posologyBox.Bind(TextBox.TextProperty, new Binding("Posology"));
        grid.Children.Add(posologyBox);

        var supplementBox = new CheckBox { Content = "Integratore", Margin = new Thickness(6.0, 0.0, 0.0, 0.0) };
        Grid.SetColumn(supplementBox, 3);
        supplementBox.Bind(CheckBox.IsCheckedProperty, new Binding("IsSupplement"));
        grid.Children.Add(supplementBox);

        var removeButton = new Button { Content = "Rimuovi", Margin = new Thickness(6.0, 0.0, 0.0, 0.0) };
        Grid.SetColumn(removeButton, 4);
        // The command lives on the list's DataContext, and the row item is passed as the parameter
        // so the command can identify which medication to drop.
        removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveMedicationCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        });
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        grid.Children.Add(removeButton);

        return grid;
    }
}
