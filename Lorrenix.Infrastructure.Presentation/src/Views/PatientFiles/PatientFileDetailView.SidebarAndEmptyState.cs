/*
 * Builds two pieces of the patient-file detail view in code: a sidebar row for one component and
 * the hint shown when nothing is selected. The row binds by path name, so it resolves against
 * whatever data context it receives, which needs IsCritical, Title and HasContent. Brushes come
 * from theme resource observables, so colours follow theme changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    private static Control BuildComponentItem()
    {
        // Columns are the dot, the title taking the remaining width, and the checkmark; the outer
        // two size to their content.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(2, 4, 2, 4)
        };

        // A 6x6 box with corner radius 3 draws as a filled circle.
        var errorDot = new Border
        {
            Width = 6,
            Height = 6,
            CornerRadius = new CornerRadius(3),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };
        Grid.SetColumn(errorDot, 0);
        errorDot.Bind(Border.BackgroundProperty, errorDot.GetResourceObservable("SystemFillColorCriticalBrush"));
        errorDot.Bind(Visual.IsVisibleProperty, new Binding("IsCritical"));
        grid.Children.Add(errorDot);

        // Wrapping lets a long title grow the row's height inside the star column rather than
        // crowding the checkmark.
        var title = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(title, 1);
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        grid.Children.Add(title);

        var completedIcon = new SymbolIcon
        {
            Symbol = Symbol.Checkmark,
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 0, 0, 0)
        };
        Grid.SetColumn(completedIcon, 2);
        completedIcon.Bind(TemplatedControl.ForegroundProperty, completedIcon.GetResourceObservable("SystemFillColorSuccessBrush"));
        // The checkmark shows only while the item's HasContent is true.
        completedIcon.Bind(Visual.IsVisibleProperty, new Binding("HasContent"));
        grid.Children.Add(completedIcon);

        return grid;
    }

    private static Control BuildEmptySelection()
    {
        var hint = new TextBlock();
        // Values set at Template priority yield to local values assigned later on this control.
        hint.SetValue(TextBlock.TextProperty, "Seleziona un componente dalla sidebar.", BindingPriority.Template);
        hint.Bind(TextBlock.ForegroundProperty, hint.GetResourceObservable("TextFillColorSecondaryBrush"));
        hint.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
        hint.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        return hint;
    }
}
