/*
 * Builds the address editor entirely in code as a tree of Avalonia controls, where every field,
 * the error banner and both buttons bind by property name to whatever DataContext the returned
 * control inherits. BuildAddressEditor lays out two-row grids through CreateFieldLabel and
 * CreateFieldTextBox, which put each label in row 0 and its input in row 1 of the same column.
 * Colours come from theme resources through BindResource rather than fixed brushes. The
 * constructor only loads the XAML, and nothing shown attaches the editor to it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.DTOs;
using Lorrenix.Application.Services;
using Lorrenix.Domain.Entities;
using Lorrenix.Domain.Repositories;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Cashier;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.Views.Medications;
using Lorrenix.Infrastructure.Presentation.Views.Pickers;
using Lorrenix.Messages;

using static Lorrenix.Infrastructure.Presentation.ViewModels.Cashier.CashierViewModel;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles
{
    public partial class PatientFilesView : UserControl
    {
        public PatientFilesView()
        {
            InitializeComponent();        
        }

        /// <summary>
        /// Editor dell'indirizzo: via, civico, città con suggerimenti dei comuni, CAP,
        /// messaggio di errore e pulsanti Salva/Annulla.
        /// </summary>
        private static Control BuildAddressEditor()
        {
            // The outer border is the control handed back to the caller, and the StackPanel inside
            // it stacks the title, both grids, the error banner and the buttons.
            var border = new Border
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(8),
            };
            // Brushes are looked up by resource key instead of being assigned directly, so the
            // border follows whatever those keys resolve to where the control is placed.
            BindResource(border, Border.BackgroundProperty, "SubtleFillColorSecondaryBrush");
            BindResource(border, Border.BorderBrushProperty, "AccentTextFillColorPrimaryBrush");

            var panel = new StackPanel { Spacing = 6 };
            border.Child = panel;

            // Titolo
            var title = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                FontSize = 12,
            };
            title.Bind(TextBlock.TextProperty, new Binding("AddressEditorTitle"));
            BindResource(title, TextBlock.ForegroundProperty, "AccentTextFillColorPrimaryBrush");
            panel.Children.Add(title);

            // Via + civico
            var streetGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,8,60"),
                RowDefinitions = new RowDefinitions("Auto,Auto"),
            };
            streetGrid.Children.Add(CreateFieldLabel("Via *", 0));
            streetGrid.Children.Add(CreateFieldTextBox("Street", "es. Via Roma", 0));
            streetGrid.Children.Add(CreateFieldLabel("Civ.", 2));
            streetGrid.Children.Add(CreateFieldTextBox("StreetNumber", "1", 2));
            panel.Children.Add(streetGrid);

            // Città + CAP
            var cityGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,8,70"),
                RowDefinitions = new RowDefinitions("Auto,Auto"),
            };
            cityGrid.Children.Add(CreateFieldLabel("Città *", 0));

            var cityBox = new AutoCompleteBox();
            Grid.SetRow(cityBox, 1);
            Grid.SetColumn(cityBox, 0);
            // The typed text and the chosen entry are bound to separate properties, so the view
            // model gets CityText and SelectedMunicipality independently of each other.
            cityBox.Bind(AutoCompleteBox.ItemsSourceProperty, new Binding("MunicipalitySuggestions"));
            cityBox.Bind(AutoCompleteBox.SelectedItemProperty, new Binding("SelectedMunicipality"));
            cityBox.Bind(AutoCompleteBox.TextProperty, new Binding("CityText"));
            // Matching is by prefix on each entry's Name, ignoring case, and typing fewer than 2
            // characters opens no suggestions.
            cityBox.FilterMode = AutoCompleteFilterMode.StartsWith;
            // Filtering and the text placed in the box on selection both use each entry's Name;
            // for example, typing "mi" lists "Milano" but not "Rimini", while "m" alone shows
            // nothing.
            cityBox.ValueMemberBinding = new Binding("Name");
            cityBox.MinimumPrefixLength = 2;
            cityBox.MaxDropDownHeight = 180;
            cityBox.PlaceholderText = "es. Milano";
            // Each drop-down row is drawn by BuildMunicipalityItem for a MunicipalityEntry, while
            // the text shown in the box still comes from Name.
            cityBox.ItemTemplate = new FuncDataTemplate<MunicipalityEntry>((entry, _) => BuildMunicipalityItem(entry));
            cityGrid.Children.Add(cityBox);

            cityGrid.Children.Add(CreateFieldLabel("CAP", 2));
            cityGrid.Children.Add(CreateFieldTextBox("PostalCode", "20100", 2));
            panel.Children.Add(cityGrid);

            // Errore di validazione
            var errorBorder = new Border
            {
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(6, 4),
            };
            BindResource(errorBorder, Border.BackgroundProperty, "SystemFillColorCriticalBackgroundBrush");
            // The banner is shown only when AddressError holds text, so both null and an empty
            // string hide it completely.
            errorBorder.Bind(Visual.IsVisibleProperty, new Binding("AddressError")
            {
                Converter = StringConverters.IsNotNullOrEmpty,
            });
            var errorText = new TextBlock();
            errorText.Bind(TextBlock.TextProperty, new Binding("AddressError"));
            errorText.FontSize = 11;
            errorText.TextWrapping = TextWrapping.Wrap;
            errorBorder.Child = errorText;
            panel.Children.Add(errorBorder);

            // Pulsanti
            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 5,
            };

            var saveButton = new Button();
            saveButton.Bind(Button.CommandProperty, new Binding("SaveAddressCommand"));
            // The leading "!" negates the bound value, so Save is disabled while IsSavingAddress
            // is true, and a second save cannot start while one is running.
            saveButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsSavingAddress"));
            saveButton.Classes.Add("accent");
            saveButton.Padding = new Thickness(8, 4);
            saveButton.Content = new TextBlock { Text = "Salva", FontSize = 11 };
            buttons.Children.Add(saveButton);

            var cancelButton = new Button();
            // Cancel has no IsSavingAddress binding, so it stays clickable during a save.
            cancelButton.Bind(Button.CommandProperty, new Binding("CancelAddressEditCommand"));
            cancelButton.Padding = new Thickness(8, 4);
            cancelButton.Content = new TextBlock { Text = "Annulla", FontSize = 11 };
            buttons.Children.Add(cancelButton);

            panel.Children.Add(buttons);

            return border;
        }

        /// <summary>
        /// Each label goes in row 0 above its input, and the column must match the
        /// CreateFieldTextBox call it belongs to.
        /// </summary>
        private static TextBlock CreateFieldLabel(string text, int column)
        {
            var label = new TextBlock
            {
                Text = text,
                FontSize = 11,
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            BindResource(label, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
            label.Margin = new Thickness(0, 0, 0, 2);
            return label;
        }

        /// <summary>
        /// The text box sits in row 1 under the label of the same column, and path is the
        /// DataContext property that holds its text.
        /// </summary>
        private static TextBox CreateFieldTextBox(string path, string placeholder, int column)
        {
            var textBox = new TextBox();
            Grid.SetRow(textBox, 1);
            Grid.SetColumn(textBox, column);
            textBox.Bind(TextBox.TextProperty, new Binding(path));
            textBox.PlaceholderText = placeholder;
            return textBox;
        }

        /// <summary>
        /// The property is bound to the observable resource lookup for key, so its value is taken
        /// from the resources visible to the control and changes whenever that resource changes.
        /// </summary>
        private static void BindResource(Control control, AvaloniaProperty property, string key)
        {
            control.Bind(property, control.GetResourceObservable(key));
        }
    }
}
