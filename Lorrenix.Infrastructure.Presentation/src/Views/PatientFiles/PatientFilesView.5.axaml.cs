/*
 * Builds, in code, an inline editor card for one contact method: a type combo box beside a value
 * text box, an error banner, and Save and Cancel buttons. Every binding is a plain path with no
 * source, so each one resolves against the DataContext the returned control inherits. That context
 * is expected to expose AvailableTypes, SelectedType, Value, ErrorMessage, IsSaving, SaveCommand
 * and CancelCommand. Colours come from resource lookups rather than fixed brushes, so they follow
 * the active theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Lorrenix.Domain.Aggregates.PatientFiles;
using Lorrenix.Infrastructure.Presentation.Avalonia.Mvvm;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.PatientFiles.ContactMethods;
using System;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
    /// <summary>
    /// Static and stateless: each call returns a new control tree, and nothing is shared between
    /// the editors it creates.
    /// </summary>
    private static Control BuildContactMethodEditor()
    {
        var root = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(8)
        };
        // GetResourceObservable keeps the brush bound to the named resource, so the brush updates
        // when that resource changes, for example on a theme switch.
        root.Bind(Border.BackgroundProperty, root.GetResourceObservable("SubtleFillColorSecondaryBrush"));
        root.Bind(Border.BorderBrushProperty, root.GetResourceObservable("AccentTextFillColorPrimaryBrush"));

        var content = new StackPanel { Spacing = 6 };
        root.Child = content;

        // The type column is 90 px wide, followed by an 8 px gap, and the value column takes the
        // remaining width. Row 0 holds the labels and row 1 holds the inputs beneath them.
        var fields = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("90,8,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto")
        };
        content.Children.Add(fields);

        var typeLabel = new TextBlock
        {
            Text = "Tipo",
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 2)
        };
        typeLabel.Bind(TextBlock.ForegroundProperty, typeLabel.GetResourceObservable("TextFillColorSecondaryBrush"));
        Grid.SetRow(typeLabel, 0);
        Grid.SetColumn(typeLabel, 0);
        fields.Children.Add(typeLabel);

        var typeBox = new ComboBox { HorizontalAlignment = HorizontalAlignment.Stretch };
        typeBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("AvailableTypes"));
        // SelectedItem binds back to SelectedType, so picking an entry from AvailableTypes updates
        // the view model.
        typeBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedType"));
        Grid.SetRow(typeBox, 1);
        Grid.SetColumn(typeBox, 0);
        fields.Children.Add(typeBox);

        var valueLabel = new TextBlock
        {
            Text = "Valore *",
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 2)
        };
        valueLabel.Bind(TextBlock.ForegroundProperty, valueLabel.GetResourceObservable("TextFillColorSecondaryBrush"));
        Grid.SetRow(valueLabel, 0);
        Grid.SetColumn(valueLabel, 2);
        fields.Children.Add(valueLabel);

        var valueBox = new TextBox { PlaceholderText = "es. +39..." };
        // Text binds back to Value, so edits in the box reach the view model as the user types.
        valueBox.Bind(TextBox.TextProperty, new Binding("Value"));
        Grid.SetRow(valueBox, 1);
        Grid.SetColumn(valueBox, 2);
        fields.Children.Add(valueBox);

        var errorBorder = new Border
        {
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(6, 4, 6, 4)
        };
        errorBorder.Bind(Border.BackgroundProperty, errorBorder.GetResourceObservable("SystemFillColorCriticalBackgroundBrush"));
        // The banner is collapsed while ErrorMessage is null or empty. Its text below binds the
        // same path, so the banner's visibility and its content always change together.
        errorBorder.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        content.Children.Add(errorBorder);

        var errorText = new TextBlock
        {
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap
        };
        errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        errorBorder.Child = errorText;

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };
        content.Children.Add(buttons);

        var saveButton = new Button
        {
            Padding = new Thickness(8, 4, 8, 4),
            Content = new TextBlock { Text = "Salva", FontSize = 11 }
        };
        saveButton.Bind(Button.CommandProperty, new Binding("SaveCommand"));
        // The leading "!" negates IsSaving, so Save stays disabled for as long as a save is in
        // progress.
        saveButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsSaving"));
        saveButton.Classes.Add("accent");
        buttons.Children.Add(saveButton);

        var cancelButton = new Button
        {
            Padding = new Thickness(8, 4, 8, 4),
            Content = new TextBlock { Text = "Annulla", FontSize = 11 }
        };
        cancelButton.Bind(Button.CommandProperty, new Binding("CancelCommand"));
        // Cancel has no IsSaving guard, so it remains clickable while a save is running.
        buttons.Children.Add(cancelButton);

        return root;
    }
}
