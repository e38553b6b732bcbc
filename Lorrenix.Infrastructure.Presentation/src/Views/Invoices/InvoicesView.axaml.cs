/*
 * Builds the invoices screen in code, with a year-and-month invoice list and a detail area for
 * creating or viewing an invoice, toggled by the bound ShowDetailPanel flag.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

public partial class InvoicesView : UserControl
{
    /// <summary>
    /// The list toolbar and back button share one Panel, and their opposite ShowDetailPanel
    /// bindings show exactly one at a time.
    /// </summary>
    private void InitializeComponent()
    {
        var listToolbar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            [!Visual.IsVisibleProperty] = new Binding("!ShowDetailPanel"),
            Children =
            {
                new TextBlock
                {
                    [Grid.ColumnProperty] = 0,
                    Text = "Fatture",
                    FontSize = 18,
                    FontWeight = FontWeight.SemiBold,
                    VerticalAlignment = VerticalAlignment.Center
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Spacing = 4,
                    Children =
                    {
                        new Button
                        {
                            [!Button.CommandProperty] = new Binding("PreviousYearCommand"),
                            Padding = new Thickness(10, 4),
                            [ToolTip.TipProperty] = "Anno precedente",
                            Content = new SymbolIcon { Symbol = Symbol.ChevronLeft, FontSize = 14 }
                        },
                        new TextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("SelectedYear"),
                            MinWidth = 52,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            FontSize = 15,
                            FontWeight = FontWeight.SemiBold
                        },
                        new Button
                        {
                            [!Button.CommandProperty] = new Binding("NextYearCommand"),
                            Padding = new Thickness(10, 4),
                            [ToolTip.TipProperty] = "Anno successivo",
                            Content = new SymbolIcon { Symbol = Symbol.ChevronRight, FontSize = 14 }
                        }
                    }
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 2,
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    Children =
                    {
                        new Button
                        {
                            [!Button.CommandProperty] = new Binding("NewInvoiceCommand"),
                            Classes = { "accent" },
                            Padding = new Thickness(12, 6),
                            Content = new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Spacing = 6,
                                Children =
                                {
                                    new SymbolIcon
                                    {
                                        Symbol = Symbol.Add,
                                        FontSize = 16,
                                        VerticalAlignment = VerticalAlignment.Center
                                    },
                                    new TextBlock
                                    {
                                        Text = "Nuova fattura",
                                        VerticalAlignment = VerticalAlignment.Center
                                    }
                                }
                            }
                        },
                        new Button
                        {
                            [!Button.CommandProperty] = new Binding("LoadByYearCommand"),
                            Padding = new Thickness(12, 6),
                            Content = new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Spacing = 6,
                                Children =
                                {
                                    new SymbolIcon
                                    {
                                        Symbol = Symbol.ArrowClockwise,
                                        FontSize = 16,
                                        VerticalAlignment = VerticalAlignment.Center
                                    },
                                    new TextBlock
                                    {
                                        Text = "Aggiorna",
                                        VerticalAlignment = VerticalAlignment.Center
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };

        var backButton = new Button
        {
            [!Button.CommandProperty] = new Binding("GoBackCommand"),
            [!Visual.IsVisibleProperty] = new Binding("ShowDetailPanel"),
            Padding = new Thickness(10, 6),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children =
                {
                    new SymbolIcon
                    {
                        Symbol = Symbol.ArrowLeft,
                        FontSize = 16,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    new TextBlock
                    {
                        Text = "Torna all'elenco",
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            }
        };

        var header = new Border
        {
            [Grid.RowProperty] = 0,
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(16, 10),
            Child = new Panel { Children = { listToolbar, backButton } }
        };
        header.Bind(Border.BackgroundProperty, header.GetResourceObservable("SubtleFillColorTransparentBrush"));
        header.Bind(Border.BorderBrushProperty, header.GetResourceObservable("CardStrokeColorDefaultBrush"));

        var errorBanner = new Border
        {
            [Grid.RowProperty] = 1,
            Padding = new Thickness(12, 8),
            [!Visual.IsVisibleProperty] = new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty },
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Children =
                {
                    new SymbolIcon
                    {
                        Symbol = Symbol.ErrorCircle,
                        FontSize = 16,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("ErrorMessage"),
                        FontWeight = FontWeight.Medium,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            }
        };
        errorBanner.Bind(Border.BackgroundProperty, errorBanner.GetResourceObservable("SystemFillColorCriticalBackgroundBrush"));

        var loadingText = new TextBlock
        {
            Text = "Caricamento...",
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        loadingText.Bind(TextBlock.ForegroundProperty, loadingText.GetResourceObservable("TextFillColorSecondaryBrush"));

        var loadingBanner = new Border
        {
            [Grid.RowProperty] = 0,
            Padding = new Thickness(12, 5),
            [!Visual.IsVisibleProperty] = new Binding("IsLoading"),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 6,
                Children =
                {
                    new SymbolIcon
                    {
                        Symbol = Symbol.ArrowClockwise,
                        FontSize = 13,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    loadingText
                }
            }
        };
        loadingBanner.Bind(Border.BackgroundProperty, loadingBanner.GetResourceObservable("SubtleFillColorSecondaryBrush"));

        var monthTabs = new TabControl
        {
            [Grid.RowProperty] = 1,
            [!ItemsControl.ItemsSourceProperty] = new Binding("Months"),
            [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedMonth"),
            Styles =
            {
                new Style(x => x.OfType<TabItem>())
                {
                    Setters =
                    {
                        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                        new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 6))
                    }
                }
            },
            ItemsPanel = new FuncTemplate<Panel?>(BuildMonthsItemsPanel),
            ItemTemplate = new FuncDataTemplate<InvoiceMonthViewModel>((_, _) => BuildMonthTabHeader()),
            ContentTemplate = new FuncDataTemplate<InvoiceMonthViewModel>((_, _) => BuildMonthTabContent())
        };

        var listArea = new Grid
        {
            [!Visual.IsVisibleProperty] = new Binding("!ShowDetailPanel"),
            RowDefinitions = new RowDefinitions("Auto,*"),
            Children = { loadingBanner, monthTabs }
        };

        var detailArea = new Panel
        {
            [!Visual.IsVisibleProperty] = new Binding("ShowDetailPanel"),
            Children =
            {
                new ScrollViewer
                {
                    [!Visual.IsVisibleProperty] = new Binding("IsCreatingInvoice"),
                    Content = new ContentControl
                    {
                        [!ContentControl.ContentProperty] = new Binding("CreateForm"),
                        Margin = new Thickness(24),
                        ContentTemplate = new FuncDataTemplate<CreateInvoiceFormViewModel>((_, _) => BuildCreateInvoiceForm())
                    }
                },
                new ScrollViewer
                {
                    [!Visual.IsVisibleProperty] = new Binding("InvoiceDetail") { Converter = ObjectConverters.IsNotNull },
                    Content = new ContentControl
                    {
                        [!ContentControl.ContentProperty] = new Binding("InvoiceDetail"),
                        Margin = new Thickness(24),
                        ContentTemplate = new FuncDataTemplate<InvoiceDetailViewModel>((_, _) => BuildInvoiceDetail())
                    }
                }
            }
        };

        var body = new Panel
        {
            [Grid.RowProperty] = 2,
            Children = { listArea, detailArea }
        };

        Content = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,*"),
            Children = { header, errorBanner, body }
        };
    }
}
