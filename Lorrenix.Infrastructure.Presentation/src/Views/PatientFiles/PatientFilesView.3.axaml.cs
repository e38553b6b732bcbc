/*
 * Builds the new patient entry form in code. It has labelled rows for first and last name, sex,
 * birth date, birth place and fiscal code, followed by an error banner and save and cancel
 * buttons. Every input binds by string path to the DataContext that the form inherits once it sits
 * in the visual tree, so the view model holds all state and these helpers only create and place
 * controls. Each field row shares one layout of an 80-pixel label column and a stretching input
 * column. The helpers set the column themselves, so callers only add the children in order.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Application.Contracts.Services.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
    public PatientFilesView()
    {
        // Loads the markup half of this control; the form builder below is static and uses no
        // instance state.
        InitializeComponent();
    }

    /// <summary>
    /// Binding paths are plain strings resolved at runtime, so renaming a view model property
    /// without updating the matching path here silently breaks that field instead of failing to
    /// compile.
    /// </summary>
    private static Control BuildNewPatientForm()
    {
        var form = new StackPanel
        {
            Margin = new Thickness(12, 10, 12, 10),
            Spacing = 10
        };

        form.Children.Add(new TextBlock
        {
            Text = "Nuovo paziente",
            FontSize = 14,
            FontWeight = FontWeight.Bold
        });

        var nameGrid = CreateFieldRow();
        // Both names share one grid so their labels line up in the same 80-pixel column; the two
        // Auto rows stack first name above last name.
        nameGrid.RowDefinitions = new RowDefinitions("Auto,Auto");

        var firstNameLabel = CreateFieldLabel("Nome *");
        Grid.SetRow(firstNameLabel, 0);
        nameGrid.Children.Add(firstNameLabel);

        var firstNameBox = CreateFieldTextBox("NewFirstName", "es. Mario");
        Grid.SetRow(firstNameBox, 0);
        // A bottom margin of 5 keeps the first name box from touching the last name row, since a
        // Grid has no spacing between rows.
        firstNameBox.Margin = new Thickness(0, 0, 0, 5);
        nameGrid.Children.Add(firstNameBox);

        var lastNameLabel = CreateFieldLabel("Cognome *");
        Grid.SetRow(lastNameLabel, 1);
        nameGrid.Children.Add(lastNameLabel);

        var lastNameBox = CreateFieldTextBox("NewLastName", "es. Rossi");
        Grid.SetRow(lastNameBox, 1);
        nameGrid.Children.Add(lastNameBox);

        form.Children.Add(nameGrid);

        var sexGrid = CreateFieldRow();
        sexGrid.Children.Add(CreateFieldLabel("Sesso"));
        var sexButtons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        // The toggles go in column 1 beside the label that CreateFieldRow put in column 0.
        Grid.SetColumn(sexButtons, 1);
        sexButtons.Children.Add(CreateSexToggle("M", "IsMaleSelected", "SelectMaleCommand"));
        sexButtons.Children.Add(CreateSexToggle("F", "IsFemaleSelected", "SelectFemaleCommand"));
        sexGrid.Children.Add(sexButtons);
        form.Children.Add(sexGrid);

        var birthGrid = CreateFieldRow();
        birthGrid.Children.Add(CreateFieldLabel("Nascita"));
        var birthDatePicker = new DatePicker
        {
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        Grid.SetColumn(birthDatePicker, 1);
        // SelectedDate is a nullable DateTimeOffset, so NewBirthDate must be a compatible type or
        // the binding will not transfer values.
        birthDatePicker.Bind(DatePicker.SelectedDateProperty, new Binding("NewBirthDate"));
        birthGrid.Children.Add(birthDatePicker);
        form.Children.Add(birthGrid);

        var birthPlaceGrid = CreateFieldRow();
        birthPlaceGrid.Children.Add(CreateFieldLabel("Luogo"));
        birthPlaceGrid.Children.Add(CreateFieldTextBox("NewBirthPlace", "es. Roma"));
        form.Children.Add(birthPlaceGrid);

        var fiscalCodeGrid = CreateFieldRow();
        fiscalCodeGrid.Children.Add(CreateFieldLabel("C.F."));
        fiscalCodeGrid.Children.Add(CreateFieldTextBox("NewFiscalCode", "auto"));
        form.Children.Add(fiscalCodeGrid);

        var errorBorder = new Border
        {
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(8, 5, 8, 5)
        };
        // The brush comes from a resource observable rather than a fixed colour, so the banner
        // follows theme changes after the form is built.
        errorBorder.Bind(Border.BackgroundProperty, errorBorder.GetResourceObservable("SystemFillColorCriticalBackgroundBrush"));
        // The banner shows only while NewPatientError holds text: null and "" both hide it.
        errorBorder.Bind(Visual.IsVisibleProperty, new Binding("NewPatientError")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        });
        var errorText = new TextBlock
        {
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap
        };
        errorText.Bind(TextBlock.TextProperty, new Binding("NewPatientError"));
        errorBorder.Child = errorText;
        form.Children.Add(errorBorder);

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6
        };

        var saveButton = new Button
        {
            Padding = new Thickness(12, 6, 12, 6),
            Content = CreateButtonContent(Symbol.Save, "Salva")
        };
        saveButton.Bind(Button.CommandProperty, new Binding("SaveNewPatientCommand"));
        // Inverting IsSavingNewPatient disables Save while a save is running, which stops a second
        // click from submitting the same patient twice.
        saveButton.Bind(InputElement.IsEnabledProperty, new Binding("IsSavingNewPatient")
        {
            Converter = BoolConverters.Not
        });
        saveButton.Classes.Add("accent");
        actions.Children.Add(saveButton);

        var cancelButton = new Button
        {
            Padding = new Thickness(12, 6, 12, 6),
            Content = CreateButtonContent(Symbol.Dismiss, "Annulla")
        };
        cancelButton.Bind(Button.CommandProperty, new Binding("CancelNewPatientCommand"));
        actions.Children.Add(cancelButton);

        form.Children.Add(actions);

        return form;
    }

    /// <summary>
    /// Columns "80,*" give the label a fixed 80 pixels and the input all remaining width.
    /// </summary>
    private static Grid CreateFieldRow()
    {
        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("80,*")
        };
    }

    private static TextBlock CreateFieldLabel(string text)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(label, 0);
        // Uses the same theme-tracking lookup as the error banner, so label colour updates with
        // the theme.
        label.Bind(TextBlock.ForegroundProperty, label.GetResourceObservable("TextFillColorSecondaryBrush"));
        return label;
    }

    private static TextBox CreateFieldTextBox(string bindingPath, string placeholder)
    {
        var textBox = new TextBox
        {
            PlaceholderText = placeholder
        };
        Grid.SetColumn(textBox, 1);
        // The default TextBox binding is two-way, so typing writes straight into the named view
        // model property.
        textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
        return textBox;
    }

    private static ToggleButton CreateSexToggle(string content, string isCheckedPath, string commandPath)
    {
        var toggle = new ToggleButton
        {
            Padding = new Thickness(10, 5, 10, 5),
            FontSize = 12,
            Content = content
        };
        // OneWay leaves the view model flag as the source of truth, and the toggle never writes
        // IsChecked back. The command bound below makes the selection, so M and F can be kept
        // mutually exclusive there.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath) { Mode = BindingMode.OneWay });
        toggle.Bind(Button.CommandProperty, new Binding(commandPath));
        return toggle;
    }

    /// <summary>
    /// Places a 14-point icon before 12-point text, both vertically centred so they share a
    /// baseline band inside the button.
    /// </summary>
    private static StackPanel CreateButtonContent(Symbol symbol, string text)
    {
        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        content.Children.Add(new SymbolIcon
        {
            Symbol = symbol,
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center
        });
        content.Children.Add(new TextBlock
        {
            Text = text,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        });
        return content;
    }
}
