/*
 * Builds the inline editor card for one customer address in code. BuildAddressEditor stacks a
 * title, two grids of labelled inputs, an error banner and Save/Cancel buttons. Every input binds
 * by path to the DataContext the card inherits, so that object must expose the paths used here,
 * such as Title, AddressTypes, City, ErrorMessage, IsSaving, SaveCommand and CancelCommand. The
 * helpers below place each label in grid row 0 and its input in row 1 of the same column. Theme
 * brushes are bound as resource observables rather than set once.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class CustomersView : UserControl
{
    private static Control BuildAddressEditor()
    {
        var card = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(14),
        };
        // Brushes come from resource keys so the card recolors when the resolved resource changes,
        // for example after a theme switch.
        BindResource(card, Border.BackgroundProperty, "SubtleFillColorSecondaryBrush");
        BindResource(card, Border.BorderBrushProperty, "AccentTextFillColorPrimaryBrush");

        var content = new StackPanel { Spacing = 10 };
        card.Child = content;

        var title = new TextBlock { FontWeight = FontWeight.SemiBold };
        content.Children.Add(title);
        // Paths here and below are relative to the inherited DataContext, not to a fixed type.
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        BindResource(title, TextBlock.ForegroundProperty, "AccentTextFillColorPrimaryBrush");

        // The two 8-pixel columns are gaps, so fields use only columns 0, 2 and 4: a 120-wide type
        // picker, a street field that takes the remaining width, and a 70-wide number field.
        var streetGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("120,8,*,8,70"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
        };
        content.Children.Add(streetGrid);

        streetGrid.Children.Add(CreateFieldLabel("Tipo", 0));
        var typeBox = new ComboBox { HorizontalAlignment = HorizontalAlignment.Stretch };
        Grid.SetRow(typeBox, 1);
        Grid.SetColumn(typeBox, 0);
        streetGrid.Children.Add(typeBox);
        typeBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("AddressTypes"));
        // The selection is bound separately from the item list, so the view model receives the
        // chosen address type.
        typeBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedAddressType"));

        streetGrid.Children.Add(CreateFieldLabel("Via *", 2));
        streetGrid.Children.Add(CreateFieldTextBox("Street", "es. Via Roma", 2));

        streetGrid.Children.Add(CreateFieldLabel("Civico", 4));
        streetGrid.Children.Add(CreateFieldTextBox("StreetNumber", "es. 12", 4));

        // Uses the same gap pattern, with fields in columns 0, 2, 4 and 6 and the city field
        // stretching.
        var cityGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,8,70,8,80,8,60"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
        };
        content.Children.Add(cityGrid);

        cityGrid.Children.Add(CreateFieldLabel("Città *", 0));
        // Suggestions appear after two typed characters and match entries whose DisplayName starts
        // with the text. Each suggestion is drawn by BuildMunicipalityItem, which ignores the
        // entry argument and gets its data from the item's DataContext.
        var cityBox = new AutoCompleteBox
        {
            FilterMode = AutoCompleteFilterMode.StartsWith,
            ValueMemberBinding = new Binding("DisplayName"),
            MinimumPrefixLength = 2,
            MaxDropDownHeight = 200,
            PlaceholderText = "es. Milano",
            ItemTemplate = new FuncDataTemplate<MunicipalityEntry>((_, _) => BuildMunicipalityItem()),
        };
        Grid.SetRow(cityBox, 1);
        Grid.SetColumn(cityBox, 0);
        cityGrid.Children.Add(cityBox);
        cityBox.Bind(AutoCompleteBox.ItemsSourceProperty, new Binding("Municipalities"));
        cityBox.Bind(AutoCompleteBox.SelectedItemProperty, new Binding("SelectedMunicipality"));
        // Text is bound to City separately from SelectedMunicipality, so the view model gets both
        // the typed text and the chosen entry.
        cityBox.Bind(AutoCompleteBox.TextProperty, new Binding("City"));

        cityGrid.Children.Add(CreateFieldLabel("Provincia", 2));
        cityGrid.Children.Add(CreateFieldTextBox("Province", "MI", 2));

        cityGrid.Children.Add(CreateFieldLabel("CAP *", 4));
        cityGrid.Children.Add(CreateFieldTextBox("PostalCode", "20100", 4));

        cityGrid.Children.Add(CreateFieldLabel("Paese", 6));
        cityGrid.Children.Add(CreateFieldTextBox("Country", "IT", 6));

        var errorBorder = new Border
        {
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(10, 6, 10, 6),
        };
        content.Children.Add(errorBorder);
        BindResource(errorBorder, Border.BackgroundProperty, "SystemFillColorCriticalBackgroundBrush");
        // The banner is shown only when ErrorMessage is neither null nor empty. A null or empty
        // message hides it entirely.
        errorBorder.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });

        var errorText = new TextBlock { FontSize = 12 };
        errorBorder.Child = errorText;
        errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        content.Children.Add(actions);

        var saveButton = CreateActionButton(Symbol.Save, "Salva", "SaveCommand");
        // The leading "!" negates the value, so Save is disabled while IsSaving is true.
        saveButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsSaving"));
        saveButton.Classes.Add("accent");
        actions.Children.Add(saveButton);

        actions.Children.Add(CreateActionButton(Symbol.Dismiss, "Annulla", "CancelCommand"));

        return card;
    }

    /// <summary>
    /// Makes a small secondary-colored caption for row 0 of the given grid column.
    /// </summary>
    private static TextBlock CreateFieldLabel(string text, int column)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 2),
        };
        Grid.SetRow(label, 0);
        Grid.SetColumn(label, column);
        BindResource(label, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        return label;
    }

    /// <summary>
    /// Makes an input for row 1 under its label. Text binds to the given path, and TextBox text
    /// binds two-way by default, so edits flow back to the view model.
    /// </summary>
    private static TextBox CreateFieldTextBox(string path, string placeholder, int column)
    {
        var textBox = new TextBox { PlaceholderText = placeholder };
        Grid.SetRow(textBox, 1);
        Grid.SetColumn(textBox, column);
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        return textBox;
    }

    /// <summary>
    /// The command is bound by path rather than passed in, so it resolves against the button's
    /// DataContext. The button content is an icon followed by a caption.
    /// </summary>
    private static Button CreateActionButton(Symbol symbol, string text, string commandPath)
    {
        var button = new Button { Padding = new Thickness(12, 6, 12, 6) };
        button.Bind(Button.CommandProperty, new Binding(commandPath));

        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        panel.Children.Add(new SymbolIcon
        {
            Symbol = symbol,
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
        });
        panel.Children.Add(new TextBlock
        {
            Text = text,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        });
        button.Content = panel;
        return button;
    }

    private static void BindResource(Control control, AvaloniaProperty property, string key)
    {
        // The observable emits the value found by a lookup from this control and emits again when
        // that lookup changes.
        control.Bind(property, control.GetResourceObservable(key));
    }
}
