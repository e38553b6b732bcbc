/*
 * Builds, in code rather than XAML, the controls for a consent summary card: a bordered panel with
 * a shield icon, a title and subtitle header, and an indented list of decision rows. All texts and
 * the list come from bindings that resolve against whatever DataContext the card is given, so the
 * controls hold no data of their own. Brushes are bound to theme resources rather than set once.
 * Each decision item in the list gets a fresh row from BuildConsentDecisionRow through the item
 * template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Markdown.Avalonia;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class CollectConsentView : UserControl
{
    private static Control BuildConsentGroupCard()
    {
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 6),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(12, 10, 12, 10)
        };
        // Binding to a resource observable, instead of assigning the brush once, lets the card
        // recolor when the theme variant changes at runtime.
        card.Bind(Border.BackgroundProperty, card.GetResourceObservable("CardBackgroundFillColorDefaultBrush"));
        card.Bind(Border.BorderBrushProperty, card.GetResourceObservable("CardStrokeColorDefaultBrush"));

        var content = new StackPanel { Spacing = 6 };
        card.Child = content;

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        content.Children.Add(header);

        var icon = new SymbolIcon { Symbol = Symbol.ShieldCheckmark, FontSize = 16 };
        icon.Bind(TemplatedControl.ForegroundProperty, icon.GetResourceObservable("AccentFillColorDefaultBrush"));
        header.Children.Add(icon);

        var title = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        header.Children.Add(title);

        var subtitle = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.65,
            VerticalAlignment = VerticalAlignment.Center
        };
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        header.Children.Add(subtitle);

        // The 26 left margin is the 16 icon size plus the 10 header spacing, so decision rows
        // start under the title text rather than under the icon.
        var decisions = new ItemsControl
        {
            Margin = new Thickness(26, 0, 0, 0),
            ItemTemplate = new FuncDataTemplate<ConsentDecisionDto>((_, _) => BuildConsentDecisionRow())
        };
        // The template is typed to ConsentDecisionDto, so it matches only items of that type in
        // the bound Decisions collection.
        decisions.Bind(ItemsControl.ItemsSourceProperty, new Binding("Decisions"));
        content.Children.Add(decisions);

        return card;
    }

    private static Control BuildConsentDecisionRow()
    {
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Margin = new Thickness(0, 1, 0, 0)
        };

        var granted = new TextBlock
        {
            Text = "✓",
            FontSize = 11,
            FontWeight = FontWeight.SemiBold
        };
        granted.Bind(Visual.IsVisibleProperty, new Binding("IsGranted"));
        granted.Bind(TextBlock.ForegroundProperty, granted.GetResourceObservable("SystemFillColorSuccessBrush"));
        row.Children.Add(granted);

        var refused = new TextBlock
        {
            Text = "✗",
            FontSize = 11,
            FontWeight = FontWeight.SemiBold
        };
        // The "!" prefix negates the bound value, so for a boolean IsGranted exactly one of the
        // check and cross marks is visible.
        refused.Bind(Visual.IsVisibleProperty, new Binding("!IsGranted"));
        refused.Bind(TextBlock.ForegroundProperty, refused.GetResourceObservable("SystemFillColorCriticalBrush"));
        row.Children.Add(refused);

        var label = new TextBlock
        {
            FontSize = 11,
            Opacity = 0.85,
            VerticalAlignment = VerticalAlignment.Center
        };
        label.Bind(TextBlock.TextProperty, new Binding("Label"));
        row.Children.Add(label);

        return row;
    }
}
