/*
 * Builds in code the Avalonia control tree for a new-customer form, with every input bound by path
 * string to whatever DataContext the returned control inherits. BuildNewCustomerForm stacks, top
 * to bottom: a kind selector, person sections, a company section, an always-shown billing section,
 * an error banner and save/cancel buttons. The small static factories below make the toggles,
 * titled sections, two-column field grids and labelled text boxes it places. Section visibility
 * follows the IsPerson and IsCompany paths, so switching kind hides controls rather than removing
 * them. Brushes come from theme resource lookups instead of fixed colours.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class CustomersView : UserControl
{
    /// <summary>
    /// Each icon constant is used only through CreateIcon, so changing one changes just that
    /// glyph.
    /// </summary>
    private const Symbol IndividualIcon = Symbol.Person;
    private const Symbol CompanyIcon = Symbol.Building;
    private const Symbol ErrorIcon = Symbol.ErrorCircle;
    private const Symbol SaveIcon = Symbol.Save;
    private const Symbol CancelIcon = Symbol.Dismiss;

    /// <summary>
    /// Returns a fresh tree on each call and sets no DataContext, so none of the bindings resolve
    /// until the form is attached under a control whose DataContext exposes these paths.
    /// </summary>
    internal static Control BuildNewCustomerForm()
    {
        var form = new StackPanel { MaxWidth = 520, Spacing = 16 };

        form.Children.Add(new TextBlock
        {
            Text = "Nuova anagrafica",
            FontSize = 20,
            FontWeight = FontWeight.Bold
        });

        var kindSelector = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        // The checked state of each kind toggle is driven only by IsPerson/IsCompany, and clicking
        // runs the matching Select command; the view model decides which toggle appears on.
        kindSelector.Children.Add(CreateKindToggle("IsPerson", "SelectPersonCommand", IndividualIcon, "Persona fisica"));
        kindSelector.Children.Add(CreateKindToggle("IsCompany", "SelectCompanyCommand", CompanyIcon, "Azienda"));
        form.Children.Add(kindSelector);

        // Private person: name
        var personSection = CreateSection("Anagrafica");
        personSection.Bind(Visual.IsVisibleProperty, new Binding("IsPerson"));
        // Two Auto rows, so AddTextField rows 0 and 1 are valid here; the bottom margin of 6 on
        // the first box spaces it from the second, and the last row gets none.
        var personGrid = CreateFieldGrid(2);
        AddTextField(personGrid, 0, "Nome *", "FirstName", "es. Mario", new Thickness(0, 0, 0, 6));
        AddTextField(personGrid, 1, "Cognome *", "LastName", "es. Rossi", default);
        personSection.Children.Add(personGrid);
        form.Children.Add(personSection);

        // Private person: birth data
        var birthSection = CreateSection("Dati di nascita (opzionale)");
        birthSection.Bind(Visual.IsVisibleProperty, new Binding("IsPerson"));

        // Zero rows means no RowDefinitions, so everything sits in the grid's single implicit row;
        // that is why each one-line field below gets its own grid.
        var genderGrid = CreateFieldGrid(0);
        genderGrid.Children.Add(CreateFieldLabel("Sesso", 0));
        var genderSelector = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        // Column 1 is the star-sized column to the right of the 130-pixel label column made by
        // CreateFieldGrid.
        Grid.SetColumn(genderSelector, 1);
        genderSelector.Children.Add(CreateGenderToggle("GenderIsMale", "SelectMaleCommand", "Maschio"));
        genderSelector.Children.Add(CreateGenderToggle("GenderIsFemale", "SelectFemaleCommand", "Femmina"));
        genderGrid.Children.Add(genderSelector);
        birthSection.Children.Add(genderGrid);

        var birthDateGrid = CreateFieldGrid(0);
        birthDateGrid.Children.Add(CreateFieldLabel("Data di nascita", 0));
        var birthDatePicker = new DatePicker { HorizontalAlignment = HorizontalAlignment.Stretch };
        Grid.SetColumn(birthDatePicker, 1);
        // No mode is given, so the binding uses the default mode declared by
        // DatePicker.SelectedDateProperty.
        birthDatePicker.Bind(DatePicker.SelectedDateProperty, new Binding("DateOfBirth"));
        birthDateGrid.Children.Add(birthDatePicker);
        birthSection.Children.Add(birthDateGrid);

        var birthPlaceGrid = CreateFieldGrid(0);
        AddTextField(birthPlaceGrid, 0, "Comune di nascita", "PlaceOfBirth", "es. Roma", default);
        birthSection.Children.Add(birthPlaceGrid);

        var belfioreGrid = CreateFieldGrid(0);
        AddTextField(belfioreGrid, 0, "Codice Belfiore", "BelfioreCode", "es. H501 (auto)", default);
        birthSection.Children.Add(belfioreGrid);

        form.Children.Add(birthSection);

        // Company: name
        var companySection = CreateSection("Anagrafica");
        // Uses the same header text as the person section and is shown or hidden only by
        // IsCompany, independently of the two IsPerson sections above.
        companySection.Bind(Visual.IsVisibleProperty, new Binding("IsCompany"));
        var companyGrid = CreateFieldGrid(1);
        AddTextField(companyGrid, 0, "Ragione sociale *", "CompanyName", "es. Acme S.r.l.", default);
        companySection.Children.Add(companyGrid);
        form.Children.Add(companySection);

        // Billing data
        var billingSection = CreateSection("Fatturazione (opzionale)");
        // Four Auto rows for indices 0 to 3; every box except the last (row 3) gets the 6-pixel
        // bottom margin.
        var billingGrid = CreateFieldGrid(4);
        AddTextField(billingGrid, 0, "Codice fiscale", "FiscalCode", "RSSMRA80A01H501Z", new Thickness(0, 0, 0, 6));
        AddTextField(billingGrid, 1, "Partita IVA", "VatNumber", "12345678901", new Thickness(0, 0, 0, 6));
        AddTextField(billingGrid, 2, "Codice SDI", "SdiCode", "M5UXCR1", new Thickness(0, 0, 0, 6));
        AddTextField(billingGrid, 3, "PEC", "PecAddress", "nome@pec.it", default);
        billingSection.Children.Add(billingGrid);
        form.Children.Add(billingSection);

        // Error banner
        var errorBanner = new Border
        {
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(12, 8, 12, 8)
        };
        // A resource observable, not a one-off lookup, so the banner brush follows theme changes
        // while the form is shown.
        errorBanner.Bind(Border.BackgroundProperty, errorBanner.GetResourceObservable("SystemFillColorCriticalBackgroundBrush"));
        // Shown only when ErrorMessage is neither null nor empty; for example "" hides the banner
        // and any non-empty text shows it with that text.
        errorBanner.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        var errorContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        errorContent.Children.Add(CreateIcon(ErrorIcon));
        var errorText = new TextBlock
        {
            FontWeight = FontWeight.Medium,
            VerticalAlignment = VerticalAlignment.Center
        };
        errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        errorContent.Children.Add(errorText);
        errorBanner.Child = errorContent;
        form.Children.Add(errorBanner);

        // Actions
        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };

        var saveButton = new Button
        {
            Padding = new Thickness(16, 8, 16, 8),
            Content = CreateIconLabel(SaveIcon, "Salva", FontWeight.SemiBold)
        };
        saveButton.Bind(Button.CommandProperty, new Binding("SaveCommand"));
        // The leading "!" negates the bound value in an Avalonia binding path, so the button is
        // disabled exactly while IsSaving is true.
        saveButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsSaving"));
        // Adds the "accent" style class so the theme's accent button style applies; the cancel
        // button keeps the default style.
        saveButton.Classes.Add("accent");
        actions.Children.Add(saveButton);

        var cancelButton = new Button
        {
            Padding = new Thickness(16, 8, 16, 8),
            Content = CreateIconLabel(CancelIcon, "Annulla", null)
        };
        cancelButton.Bind(Button.CommandProperty, new Binding("CancelCommand"));
        actions.Children.Add(cancelButton);

        form.Children.Add(actions);

        return form;
    }

    /// <summary>
    /// Builds a padded toggle with icon and text for choosing the customer kind; isCheckedPath
    /// feeds its checked state and commandPath its click action.
    /// </summary>
    private static ToggleButton CreateKindToggle(string isCheckedPath, string commandPath, Symbol icon, string text)
    {
        var toggle = new ToggleButton
        {
            Padding = new Thickness(14, 8, 14, 8),
            Content = CreateIconLabel(icon, text, null)
        };
        // OneWay pushes the checked state from the source only, so the toggle's own click state is
        // not written back; selection changes travel through the command instead.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath) { Mode = BindingMode.OneWay });
        toggle.Bind(Button.CommandProperty, new Binding(commandPath));
        return toggle;
    }

    /// <summary>
    /// Same OneWay-checked and command pattern as CreateKindToggle, but with plain text, smaller
    /// padding and a 12-point font and no icon.
    /// </summary>
    private static ToggleButton CreateGenderToggle(string isCheckedPath, string commandPath, string text)
    {
        var toggle = new ToggleButton
        {
            Padding = new Thickness(12, 6, 12, 6),
            FontSize = 12,
            Content = text
        };
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath) { Mode = BindingMode.OneWay });
        toggle.Bind(Button.CommandProperty, new Binding(commandPath));
        return toggle;
    }

    /// <summary>
    /// Used both for the kind toggles and for the save and cancel buttons, so all of them share the
    /// same icon-text spacing of 6.
    /// </summary>
    private static StackPanel CreateIconLabel(Symbol icon, string text, FontWeight? fontWeight)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        panel.Children.Add(CreateIcon(icon));
        var label = new TextBlock
        {
            Text = text,
            VerticalAlignment = VerticalAlignment.Center
        };
        // A null weight leaves the label's FontWeight unset, so it inherits from its parent; the
        // cancel button and kind toggles pass null, the save button SemiBold.
        if (fontWeight.HasValue)
        {
            label.FontWeight = fontWeight.Value;
        }
        panel.Children.Add(label);
        return panel;
    }

    /// <summary>
    /// All icons in the form come from here at size 16, vertically centred so they line up with the
    /// label beside them.
    /// </summary>
    private static SymbolIcon CreateIcon(Symbol symbol)
    {
        return new SymbolIcon
        {
            Symbol = symbol,
            FontSize = 16,
            VerticalAlignment = VerticalAlignment.Center
        };
    }

    /// <summary>
    /// The header is always the first child; callers append their grids after it and may bind the
    /// section's visibility, which then hides the header too.
    /// </summary>
    private static StackPanel CreateSection(string title)
    {
        var section = new StackPanel { Spacing = 8 };
        var header = new TextBlock
        {
            Text = title,
            FontSize = 13,
            FontWeight = FontWeight.SemiBold
        };
        // Bound through a resource observable so the accent colour updates with the theme.
        header.Bind(TextBlock.ForegroundProperty, header.GetResourceObservable("AccentTextFillColorPrimaryBrush"));
        section.Children.Add(header);
        return section;
    }

    /// <summary>
    /// Every field grid has the same two columns, a 130-pixel label column and a star column for
    /// the input, so labels line up across all sections. A rowCount of 0 or less adds no row
    /// definitions.
    /// </summary>
    private static Grid CreateFieldGrid(int rowCount)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(130, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star))
            }
        };
        if (rowCount > 0)
        {
            var rows = new RowDefinitions();
            for (var i = 0; i < rowCount; i++)
            {
                rows.Add(new RowDefinition(GridLength.Auto));
            }
            grid.RowDefinitions = rows;
        }
        return grid;
    }

    private static TextBlock CreateFieldLabel(string text, int row)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        // The row must match the input's row, and column 0 is the fixed label column.
        Grid.SetRow(label, row);
        Grid.SetColumn(label, 0);
        label.Bind(TextBlock.ForegroundProperty, label.GetResourceObservable("TextFillColorSecondaryBrush"));
        return label;
    }

    /// <summary>
    /// Adds a label in column 0 and a bound TextBox in column 1 of the same row; the margin applies
    /// only to the box, so the label stays centred in the row.
    /// </summary>
    private static void AddTextField(Grid grid, int row, string label, string textPath, string placeholder, Thickness margin)
    {
        grid.Children.Add(CreateFieldLabel(label, row));

        var textBox = new TextBox
        {
            PlaceholderText = placeholder,
            Margin = margin
        };
        Grid.SetRow(textBox, row);
        Grid.SetColumn(textBox, 1);
        // No mode is given, so the default mode of TextBox.TextProperty applies, which is two-way
        // and writes typed text back to the path.
        textBox.Bind(TextBox.TextProperty, new Binding(textPath));
        grid.Children.Add(textBox);
    }
}
