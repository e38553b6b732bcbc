/*
 * Builds, in code rather than markup, the card that shows one consent item: a checkbox beside a
 * title, a type badge, a required badge and a wrapped description. Every text and state value
 * comes from bindings with relative paths, so they resolve against whatever DataContext the card
 * inherits where it is placed. Colours are not fixed values but theme resources looked up by key
 * through BindResource, so they can follow the active theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class CollectConsentView : UserControl
{
    /// <summary>
    /// Each call returns a fresh, independent control tree, so it can be used once per item without
    /// shared state.
    /// </summary>
    private static Control BuildConsentItem()
    {
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 8),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(12, 10, 12, 10)
        };
        BindResource(card, Border.BackgroundProperty, "CardBackgroundFillColorDefaultBrush");
        BindResource(card, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");

        // The Auto column takes just the checkbox's width and the star column gives the rest to
        // the text, which is what lets the description wrap.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
        card.Child = grid;

        var checkBox = new CheckBox
        {
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 2, 10, 0)
        };
        Grid.SetColumn(checkBox, 0);
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsAccepted"));
        // The "!" negates the value, so a required item's checkbox is disabled and its state then
        // comes only from IsAccepted.
        checkBox.Bind(InputElement.IsEnabledProperty, new Binding("!IsRequired"));
        grid.Children.Add(checkBox);

        var content = new StackPanel { Spacing = 4 };
        Grid.SetColumn(content, 1);
        grid.Children.Add(content);

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        content.Children.Add(header);

        var title = new TextBlock { FontWeight = FontWeight.SemiBold, FontSize = 13 };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        header.Children.Add(title);

        var typeBadge = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(4, 1, 4, 1),
            VerticalAlignment = VerticalAlignment.Center
        };
        BindResource(typeBadge, Border.BackgroundProperty, "AccentFillColorSubtleBrush");
        BindResource(typeBadge, Border.BorderBrushProperty, "AccentFillColorDefaultBrush");
        var typeText = new TextBlock { FontSize = 10 };
        typeText.Bind(TextBlock.TextProperty, new Binding("TypeLabel"));
        BindResource(typeText, TextBlock.ForegroundProperty, "AccentTextFillColorPrimaryBrush");
        typeBadge.Child = typeText;
        header.Children.Add(typeBadge);

        var requiredBadge = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(4, 1, 4, 1),
            VerticalAlignment = VerticalAlignment.Center
        };
        // The badge is hidden unless IsRequired is true.
        requiredBadge.Bind(Visual.IsVisibleProperty, new Binding("IsRequired"));
        BindResource(requiredBadge, Border.BackgroundProperty, "SystemFillColorAttentionBackgroundBrush");
        BindResource(requiredBadge, Border.BorderBrushProperty, "SystemFillColorAttentionBrush");
        // This label is a fixed literal, not bound.
        var requiredText = new TextBlock { Text = "Obbligatorio", FontSize = 10 };
        BindResource(requiredText, TextBlock.ForegroundProperty, "SystemFillColorAttentionBrush");
        requiredBadge.Child = requiredText;
        header.Children.Add(requiredBadge);

        var description = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
            Opacity = 0.8
        };
        description.Bind(TextBlock.TextProperty, new Binding("Description"));
        content.Children.Add(description);

        return card;
    }

    /// <summary>
    /// GetResourceObservable pushes a new value whenever the key's lookup result changes, for
    /// example once the control joins a tree or the theme variant switches.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string key) =>
        target.Bind(property, target.GetResourceObservable(key));
}
