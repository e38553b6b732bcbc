/*
 * Builds, in code rather than markup, the content of one month tab in the invoices view: a column
 * header row above a scrolling area that shows either the invoice list or an empty-state message.
 * Both sit in one Panel and are toggled by opposite bindings on HasInvoices, so only one is
 * visible at a time. Theme colors are applied through WithResource, which binds to the resource
 * instead of reading it once, so brushes update if the resource changes. All bindings resolve
 * against the tab's data context, whose property names come from InvoiceMonthViewModel.
 */
#pragma warning disable CS1591
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices
{
    public partial class InvoicesView : UserControl
    {
        private Grid BuildMonthTabContent()
        {
            // Six columns: the second (*) takes whatever width the fixed ones leave. Only the
            // bottom border has thickness, giving a single divider under the labels.
            var header = new Border
            {
                [Grid.RowProperty] = 0,
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(12, 6, 12, 6),
                Child = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("90,*,160,80,90,110"),
                    Children =
                    {
                        HeaderText("Data", 0),
                        HeaderText("Anagrafica", 1),
                        HeaderText("N. Fattura", 2),
                        HeaderText("Tipo", 3),
                        HeaderText("Stato", 4),
                        HeaderText("Totale lordo", 5, HorizontalAlignment.Right),
                    },
                },
            };
            WithResource(header, Border.BackgroundProperty, "SubtleFillColorSecondaryBrush");
            WithResource(header, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");

            // The "!" prefix negates HasInvoices, making this panel the exact opposite of the
            // list's visibility.
            var emptyState = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 10,
                Margin = new Thickness(0, 48, 0, 48),
                [!Visual.IsVisibleProperty] = new Binding("!" + nameof(InvoiceMonthViewModel.HasInvoices)),
                Children =
                {
                    WithResource(
                        new SymbolIcon { Symbol = Symbol.Receipt, FontSize = 40, HorizontalAlignment = HorizontalAlignment.Center },
                        TemplatedControl.ForegroundProperty,
                        "TextFillColorTertiaryBrush"),
                    WithResource(
                        new TextBlock { Text = "Nessuna fattura in questo mese", FontSize = 13, HorizontalAlignment = HorizontalAlignment.Center },
                        TextBlock.ForegroundProperty,
                        "TextFillColorSecondaryBrush"),
                },
            };

            // SelectedItem is bound both ways by default, so picking a row updates the month's
            // SelectedInvoice.
            var invoiceList = new ListBox
            {
                [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(InvoiceMonthViewModel.Invoices)),
                [!SelectingItemsControl.SelectedItemProperty] = new Binding(nameof(InvoiceMonthViewModel.SelectedInvoice)),
                [!Visual.IsVisibleProperty] = new Binding(nameof(InvoiceMonthViewModel.HasInvoices)),
                Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
                Padding = new Thickness(0, 0, 0, 0),
                ItemContainerTheme = new ControlTheme(typeof(ListBoxItem))
                {
                    BasedOn = this.FindResource(typeof(ListBoxItem)) as ControlTheme,
                    Setters =
                    {
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0)),
                        new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                    },
                },
                ItemTemplate = new FuncDataTemplate<InvoiceListItemViewModel>((_, _) => BuildInvoiceRow()),
            };

            // Auto keeps the header at its natural height and outside the ScrollViewer, so it
            // stays in place while rows scroll.
            return new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children =
                {
                    header,
                    new ScrollViewer
                    {
                        [Grid.RowProperty] = 1,
                        Content = new Panel
                        {
                            Children = { emptyState, invoiceList },
                        },
                    },
                },
            };
        }

        /// <summary>
        /// Stretch acts as the "leave default" value; any other alignment is applied explicitly.
        /// </summary>
        private static TextBlock HeaderText(string text, int column, HorizontalAlignment alignment = HorizontalAlignment.Stretch)
        {
            var textBlock = new TextBlock
            {
                [Grid.ColumnProperty] = column,
                Text = text,
                FontSize = 11,
                FontWeight = FontWeight.SemiBold,
            };
            WithResource(textBlock, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
            if (alignment != HorizontalAlignment.Stretch)
            {
                textBlock.HorizontalAlignment = alignment;
            }
            return textBlock;
        }

        /// <summary>
        /// Binds the property to the resource looked up from the control's own place in the tree,
        /// then returns the control so the call can sit inline in initializers.
        /// </summary>
        private static T WithResource<T>(T control, AvaloniaProperty property, string key) where T : Control
        {
            control.Bind(property, control.GetResourceObservable(key));
            return control;
        }
    }
}
#pragma warning restore CS1591
