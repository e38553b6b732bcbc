/*
 * Builds the privacy hub's whole visual tree in code: a header band above a four-tab TabControl
 * whose selected index is two-way bound to SelectedTab. Each tab builder sets its subtree's
 * DataContext to one child of the view's DataContext (AuditLog, Requests, TreatmentRecords,
 * Consent). Every relative binding path inside a tab therefore resolves against that child, not
 * against the hub. The small static factories at the end return controls already bound by path
 * string, so bound names are matched only at runtime, not at compile time. Theme colours follow
 * resource lookups, while three static brushes hold fixed colours.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

public partial class PrivacyHubView : UserControl
{
    /// <summary>
    /// Static immutable brushes, so one instance serves every button or text that needs the fixed
    /// accent, PDF or white colour, whichever theme is active.
    /// </summary>
    private static readonly IBrush AccentBrush = new ImmutableSolidColorBrush(0xFF3E7B5E);
    private static readonly IBrush PdfBrush = new ImmutableSolidColorBrush(0xFF1B3A6B);
    private static readonly IBrush WhiteBrush = new ImmutableSolidColorBrush(0xFFFFFFFF);

    /// <summary>
    /// Content is assigned only at the end, after the header and all four tab subtrees have been
    /// built.
    /// </summary>
    private void BuildLayout()
    {
        // Row 0 is Auto, so the header takes its natural height, and row 1 (*) gives the tabs all
        // remaining space.
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };

        var header = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(16, 10),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10,
                Children =
                {
                    new SymbolIcon
                    {
                        Symbol = Symbol.ShieldCheckmark,
                        FontSize = 20,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    new TextBlock
                    {
                        Text = "Privacy & GDPR",
                        FontSize = 18,
                        FontWeight = FontWeight.SemiBold,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            }
        };
        // Bound through a resource lookup rather than assigned, so the brush follows the active
        // theme instead of being fixed at build time.
        BindResource(header, Border.BackgroundProperty, "SubtleFillColorTransparentBrush");
        BindResource(header, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");
        Grid.SetRow(header, 0);
        root.Children.Add(header);

        var tabs = new TabControl();
        Grid.SetRow(tabs, 1);
        // Selecting a tab writes its index back to SelectedTab, and setting SelectedTab switches
        // tabs. The index follows the Add order below: 0 audit, 1 requests, 2 treatments, 3
        // consent. Reordering these calls changes which index means which tab.
        tabs.Bind(TabControl.SelectedIndexProperty, new Binding("SelectedTab") { Mode = BindingMode.TwoWay });
        tabs.Items.Add(new TabItem { Header = "Audit Log", Content = BuildAuditTab() });
        tabs.Items.Add(new TabItem { Header = "Richieste interessati", Content = BuildRequestsTab() });
        tabs.Items.Add(new TabItem { Header = "Registro trattamenti", Content = BuildTreatmentsTab() });
        tabs.Items.Add(new TabItem { Header = "Consenso", Content = BuildConsentTab() });
        root.Children.Add(tabs);

        Content = root;
    }

    private Control BuildAuditTab()
    {
        var grid = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        // TotalCount, LoadCommand, ErrorMessage and Entries below all resolve against the AuditLog
        // object through this inherited DataContext.
        grid.Bind(StyledElement.DataContextProperty, new Binding("AuditLog"));

        var totalText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Opacity = 0.7 };
        // StringFormat inserts the bound count into the label, so a TotalCount of 42 displays as
        // "Totale eventi: 42".
        totalText.Bind(TextBlock.TextProperty, new Binding("TotalCount") { StringFormat = "Totale eventi: {0}" });

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Margin = new Thickness(14, 10),
            Children =
            {
                CommandButton("Aggiorna", "LoadCommand"),
                totalText,
                ErrorText("ErrorMessage", VerticalAlignment.Center)
            }
        };
        Grid.SetRow(toolbar, 0);
        grid.Children.Add(toolbar);

        // These six columns belong only to this header grid and are not shared with anything. Rows
        // produced by the entry template lay themselves out separately, so changing a width here
        // moves only the headers.
        var columnHeaders = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("160,140,170,180,100,*"),
            Children =
            {
                Place(HeaderCell("Quando"), 0, 0),
                Place(HeaderCell("Operatore"), 0, 1),
                Place(HeaderCell("Azione"), 0, 2),
                Place(HeaderCell("Cliente"), 0, 3),
                Place(HeaderCell("Entità"), 0, 4),
                Place(HeaderCell("Note"), 0, 5)
            }
        };
        BindResource(columnHeaders, Panel.BackgroundProperty, "SubtleFillColorTertiaryBrush");

        // Only the entries scroll. The column headers sit in the Auto row above, outside the
        // ScrollViewer, so they stay visible. The template ignores both of its arguments, so every
        // row is built the same way and takes its values from bindings against its item as
        // DataContext.
        var entries = new ScrollViewer
        {
            Content = BoundItems("Entries", new FuncDataTemplate<AuditEntryDto>((_, _) => BuildAuditEntryRow()))
        };

        var table = new Border
        {
            Margin = new Thickness(14, 0, 14, 14),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children =
                {
                    Place(columnHeaders, 0, 0),
                    Place(entries, 1, 0)
                }
            }
        };
        BindResource(table, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");
        Grid.SetRow(table, 1);
        grid.Children.Add(table);

        return grid;
    }

    private Control BuildRequestsTab()
    {
        // Aligned to the bottom of its Auto row, so the button sits level with the inputs under
        // their labels rather than with the labels.
        var registerButton = CommandButton("Registra", "CreateCommand");
        registerButton.VerticalAlignment = VerticalAlignment.Bottom;
        registerButton.Background = AccentBrush;
        registerButton.Foreground = WhiteBrush;
        registerButton.MinWidth = 100;
        registerButton.Height = 32;

        var receivedAt = new DatePicker();
        receivedAt.Bind(DatePicker.SelectedDateProperty, new Binding("NewReceivedOn"));

        // Row 0 holds three fields plus the button in the Auto column. In row 1, "Ricevuta via"
        // spans columns 0–1, and Note spans columns 2–3, reaching under the button. Right margins
        // of 8 separate the columns; the rightmost cell of each row has none.
        var form = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*,Auto"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            Children =
            {
                Place(Field("CustomerId (ULID)", BoundTextBox("NewCustomerId", "01H..."), new Thickness(0, 0, 8, 4)), 0, 0),
                Place(Field("Tipo", BoundComboBox("RequestTypes", "NewRequestType"), new Thickness(0, 0, 8, 4)), 0, 1),
                Place(Field("Ricevuta il", receivedAt, new Thickness(0, 0, 8, 4)), 0, 2),
                Place(registerButton, 0, 3),
                Place(Field("Ricevuta via", BoundTextBox("NewReceivedVia", "Email, raccomandata, ..."), new Thickness(0, 0, 8, 0)), 1, 0, 2),
                Place(Field("Note", BoundTextBox("NewNotes", "(facoltativo)"), new Thickness(0)), 1, 2, 2)
            }
        };

        var card = Card(new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Registra nuova richiesta (Art. 15–21)", FontWeight = FontWeight.SemiBold },
                form,
                ErrorText("CreateError")
            }
        });

        // OverdueOnly is a plain bound flag. Whatever filtering it drives happens in the Requests
        // object, not in this view.
        var overdueOnly = new CheckBox { Content = "Mostra solo scadute" };
        overdueOnly.Bind(CheckBox.IsCheckedProperty, new Binding("OverdueOnly"));

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children =
            {
                CommandButton("Aggiorna", "LoadCommand"),
                overdueOnly,
                ErrorText("ErrorMessage", VerticalAlignment.Center)
            }
        };

        var scroll = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 14,
                Margin = new Thickness(14),
                Children =
                {
                    card,
                    toolbar,
                    BoundItems("Requests", new FuncDataTemplate<DataSubjectRequestRowViewModel>((_, _) => BuildDataSubjectRequestRow()))
                }
            }
        };
        // Set after the subtree is built. The bindings created above resolve once this inherited
        // DataContext arrives. CreateCommand and LoadCommand therefore both come from the Requests
        // object.
        scroll.Bind(StyledElement.DataContextProperty, new Binding("Requests"));
        return scroll;
    }

    private Control BuildTreatmentsTab()
    {
        // The spinner keeps values between 0 and 600 months, so a user cannot enter a negative or
        // larger retention through it.
        var retention = new NumericUpDown { Minimum = 0, Maximum = 600 };
        retention.Bind(NumericUpDown.ValueProperty, new Binding("NewRetentionMonths"));

        // Four rows by two columns. Finalità spans both columns in row 1, and each left-hand field
        // carries an 8-unit right margin as the column gap.
        var form = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto"),
            Children =
            {
                Place(Field("Nome", BoundTextBox("NewName", "Es. Gestione anagrafica"), new Thickness(0, 0, 8, 4)), 0, 0),
                Place(Field("Base giuridica", BoundComboBox("LegalBases", "NewLegalBasis"), new Thickness(0, 0, 0, 4)), 0, 1),
                Place(Field("Finalità", BoundTextBox("NewPurpose", "Es. Emissione fatture e gestione contatti."), new Thickness(0, 0, 0, 4)), 1, 0, 2),
                Place(Field("Categorie dati", BoundTextBox("NewDataCategories", "Anagrafica, contatti, ..."), new Thickness(0, 0, 8, 4)), 2, 0),
                Place(Field("Categorie interessati", BoundTextBox("NewDataSubjectCategories", "Clienti, fornitori, ..."), new Thickness(0, 0, 0, 4)), 2, 1),
                Place(Field("Destinatari (facoltativo)", BoundTextBox("NewRecipients"), new Thickness(0, 0, 8, 0)), 3, 0),
                Place(Field("Conservazione (mesi)", retention, new Thickness(0)), 3, 1)
            }
        };

        var addButton = CommandButton("Aggiungi trattamento", "CreateCommand");
        addButton.HorizontalAlignment = HorizontalAlignment.Left;
        addButton.Background = AccentBrush;
        addButton.Foreground = WhiteBrush;

        var card = Card(new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Nuovo trattamento (Art. 30 GDPR)", FontWeight = FontWeight.SemiBold },
                form,
                addButton,
                ErrorText("CreateError")
            }
        });

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children =
            {
                CommandButton("Aggiorna", "LoadCommand"),
                ErrorText("ErrorMessage", VerticalAlignment.Center)
            }
        };

        var scroll = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 14,
                Margin = new Thickness(14),
                Children =
                {
                    card,
                    toolbar,
                    BoundItems("Records", new FuncDataTemplate<TreatmentRecordRowViewModel>((_, _) => BuildTreatmentRecordRow()))
                }
            }
        };
        // Everything in this tab, including Records and both commands, resolves against the
        // TreatmentRecords object.
        scroll.Bind(StyledElement.DataContextProperty, new Binding("TreatmentRecords"));
        return scroll;
    }

    private Control BuildConsentTab()
    {
        // AcceptsReturn lets Enter insert line breaks, and wrapping plus the fixed 160 height keep
        // a long notice inside the box instead of growing the card.
        var policyText = BoundTextBox("PrivacyNoticeText", "Testo del documento informativa da presentare al paziente…");
        policyText.AcceptsReturn = true;
        policyText.TextWrapping = TextWrapping.Wrap;
        policyText.Height = 160;

        var fillButton = CommandButton("Compila da dati azienda", "FillFromCompanyCommand");
        fillButton.FontSize = 12;
        fillButton.HorizontalAlignment = HorizontalAlignment.Left;

        var versionDate = new DatePicker();
        versionDate.Bind(DatePicker.SelectedDateProperty, new Binding("PolicyVersionDate"));

        var urlFields = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Children =
            {
                Place(Field("URL informativa (opzionale)", BoundTextBox("PrivacyNoticeUrl", "https://…"), new Thickness(0, 0, 12, 0)), 0, 0),
                Place(new StackPanel { MinWidth = 180, Children = { FieldLabel("Data versione policy"), versionDate } }, 0, 1)
            }
        };

        var saveButton = CommandButton("Salva informativa", "SaveNoticeCommand");
        saveButton.Background = AccentBrush;
        saveButton.Foreground = WhiteBrush;

        var pdfButton = CommandButton("Genera PDF", "GeneratePdfCommand");
        // The "!" prefix negates IsGeneratingPdf, so the button is disabled while generation runs.
        // The progress text below is shown under that same flag. When CanGeneratePdf is false, the
        // button is hidden altogether.
        pdfButton.Bind(Visual.IsVisibleProperty, new Binding("CanGeneratePdf"));
        pdfButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsGeneratingPdf"));
        pdfButton.Background = PdfBrush;
        pdfButton.Foreground = WhiteBrush;

        var progressText = new TextBlock
        {
            Text = "Generazione PDF in corso…",
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 12,
            Opacity = 0.7
        };
        progressText.Bind(Visual.IsVisibleProperty, new Binding("IsGeneratingPdf"));

        // Uses the fixed accent brush rather than a theme resource, so the save confirmation keeps
        // its colour. The error text beside it follows the theme's critical brush.
        var statusText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Foreground = AccentBrush };
        statusText.Bind(TextBlock.TextProperty, new Binding("SaveInfo"));

        var policyActions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Margin = new Thickness(0, 4, 0, 0),
            Children =
            {
                saveButton,
                pdfButton,
                progressText,
                statusText,
                ErrorText("ErrorMessage", VerticalAlignment.Center)
            }
        };

        var policyCard = Card(new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Informativa privacy", FontWeight = FontWeight.SemiBold },
                FieldLabel("Testo informativa"),
                policyText,
                fillButton,
                urlFields,
                policyActions
            }
        });

        var categoryBox = BoundComboBox("Categories", "NewCategory");
        // Replaces the combo box's default item display. Each ConsentTreatmentCategory entry is
        // drawn by BuildConsentCategoryItem, with the template arguments ignored as elsewhere.
        categoryBox.ItemTemplate = new FuncDataTemplate<ConsentTreatmentCategory>((_, _) => BuildConsentCategoryItem());

        // Bottom alignment and a 4-unit bottom margin line the checkbox up with the title box,
        // whose Field wrapper also carries a bottom margin of 4.
        var mandatory = new CheckBox
        {
            Content = "Obbligatorio",
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(0, 0, 0, 4)
        };
        mandatory.Bind(CheckBox.IsCheckedProperty, new Binding("NewIsMandatory"));

        var description = BoundTextBox("NewDescription", "Descrizione del trattamento da mostrare al paziente…");
        description.AcceptsReturn = true;
        description.TextWrapping = TextWrapping.Wrap;
        description.Height = 80;

        var defaultTextButton = CommandButton("Usa testo predefinito per questa categoria", "ApplyDefaultTextCommand");
        defaultTextButton.HorizontalAlignment = HorizontalAlignment.Left;
        defaultTextButton.FontSize = 12;
        defaultTextButton.Margin = new Thickness(0, 0, 0, 6);

        var addItemButton = CommandButton("Aggiungi voce", "AddItemCommand");
        addItemButton.HorizontalAlignment = HorizontalAlignment.Left;
        addItemButton.Background = AccentBrush;
        addItemButton.Foreground = WhiteBrush;

        // The Description field spans all three columns. The default-text button spans the two
        // star columns, and the add button stays in column 0 of the last row.
        var itemForm = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,Auto"),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto"),
            Children =
            {
                Place(Field("Categoria", categoryBox, new Thickness(0, 0, 8, 4)), 0, 0),
                Place(Field("Titolo", BoundTextBox("NewTitle", "Es. Trattamento dati anagrafici"), new Thickness(0, 0, 8, 4)), 0, 1),
                Place(mandatory, 0, 2),
                Place(Field("Descrizione", description, new Thickness(0, 0, 0, 4)), 1, 0, 3),
                Place(defaultTextButton, 2, 0, 2),
                Place(addItemButton, 3, 0)
            }
        };

        var itemCard = Card(new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Aggiungi voce di consenso", FontWeight = FontWeight.SemiBold },
                itemForm,
                ErrorText("AddError")
            }
        });

        var scroll = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 14,
                Margin = new Thickness(14),
                Children =
                {
                    policyCard,
                    itemCard,
                    new TextBlock { Text = "Voci configurate", FontWeight = FontWeight.SemiBold },
                    BoundItems("Items", new FuncDataTemplate<ConsentItemRowViewModel>((_, _) => BuildConsentItemRow()))
                }
            }
        };
        // PrivacyNoticeText, Categories, Items and every command in this tab resolve against the
        // Consent object.
        scroll.Bind(StyledElement.DataContextProperty, new Binding("Consent"));
        return scroll;
    }

    /// <summary>
    /// GetResourceObservable looks the key up from this control through its ancestors and the
    /// application, and emits again when the resolved value changes. Binding to it keeps the
    /// property current. Before the control is attached, the lookup has only its own resources to
    /// search.
    /// </summary>
    private static void BindResource(Control control, AvaloniaProperty property, string key)
    {
        control.Bind(property, control.GetResourceObservable(key));
    }

    /// <summary>
    /// Returns the same control, so it can be used inline in collection initializers. The span is
    /// set only above 1; otherwise the Grid default of one column stays. For example, Place(x, 1,
    /// 2, 2) puts x in row 1 across columns 2 and 3. The attached values take effect only when the
    /// parent is a Grid.
    /// </summary>
    private static T Place<T>(T control, int row, int column, int columnSpan = 1) where T : Control
    {
        Grid.SetRow(control, row);
        Grid.SetColumn(control, column);
        if (columnSpan > 1)
        {
            Grid.SetColumnSpan(control, columnSpan);
        }
        return control;
    }

    private static TextBlock HeaderCell(string text) =>
        new TextBlock { Text = text, FontWeight = FontWeight.SemiBold, Padding = new Thickness(8, 6) };

    private static TextBlock FieldLabel(string text) => new TextBlock { Text = text, FontSize = 12 };

    /// <summary>
    /// The margin goes on the wrapper, so spacing between grid cells is set per field here, with
    /// the label stacked above its input.
    /// </summary>
    private static StackPanel Field(string label, Control input, Thickness margin) =>
        new StackPanel { Margin = margin, Children = { FieldLabel(label), input } };

    /// <summary>
    /// A null placeholder leaves PlaceholderText untouched. Any non-null string, even an empty one,
    /// is assigned.
    /// </summary>
    private static TextBox BoundTextBox(string path, string? placeholder = null)
    {
        var textBox = new TextBox();
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        if (placeholder != null)
        {
            textBox.PlaceholderText = placeholder;
        }
        return textBox;
    }

    /// <summary>
    /// Stretched so the combo box fills its grid column like the text boxes. The list comes from
    /// itemsPath, and the chosen entry is bound separately to selectedPath.
    /// </summary>
    private static ComboBox BoundComboBox(string itemsPath, string selectedPath)
    {
        var comboBox = new ComboBox { HorizontalAlignment = HorizontalAlignment.Stretch };
        comboBox.Bind(ComboBox.ItemsSourceProperty, new Binding(itemsPath));
        comboBox.Bind(ComboBox.SelectedItemProperty, new Binding(selectedPath));
        return comboBox;
    }

    /// <summary>
    /// Only the command is bound. The button's enabled state then follows the command's CanExecute,
    /// in addition to any IsEnabled binding a caller adds, as the PDF button does.
    /// </summary>
    private static Button CommandButton(string text, string commandPath)
    {
        var button = new Button { Content = text };
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// Defaults to Stretch. The toolbars pass Center so the message lines up with the buttons
    /// beside it.
    /// </summary>
    private static TextBlock ErrorText(string path, VerticalAlignment verticalAlignment = VerticalAlignment.Stretch)
    {
        var textBlock = new TextBlock { VerticalAlignment = verticalAlignment };
        textBlock.Bind(TextBlock.TextProperty, new Binding(path));
        // Same resource lookup as everywhere else, so error text follows the theme's critical
        // colour.
        BindResource(textBlock, TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
        return textBlock;
    }

    /// <summary>
    /// An ItemsControl does not scroll by itself, which is why every caller places the list inside
    /// a ScrollViewer.
    /// </summary>
    private static ItemsControl BoundItems(string path, IDataTemplate template)
    {
        var items = new ItemsControl { ItemTemplate = template };
        items.Bind(ItemsControl.ItemsSourceProperty, new Binding(path));
        return items;
    }

    /// <summary>
    /// Shared frame for the form panels and the audit-free tabs' cards. Background and border come
    /// from theme resources, with a 6-unit corner radius and 14-unit padding.
    /// </summary>
    private static Border Card(Control child)
    {
        var card = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(14),
            Child = child
        };
        BindResource(card, Border.BackgroundProperty, "CardBackgroundFillColorDefaultBrush");
        BindResource(card, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");
        return card;
    }
}
