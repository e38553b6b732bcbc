/*
 * Builds the invoices page in code: the month tabs, the list row template and the detail pane, all
 * bound by path name to the DataContext. Paths are plain strings, so a misspelt or renamed
 * property fails only at run time and leaves the control empty. The detail stacks, from top to
 * bottom: the header, the header editors, the error text, the line list with row buttons, the add
 * and edit line forms, the totals, the tax editors, the payments, the lifecycle buttons and the
 * validation and send outcome. The small helpers here (Bound, Cell, Placed, Action) and those in
 * the editors part build every control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Application.Catalog;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

/// <summary>
/// The builders the code-built shell calls that no part of the view held: the month tabs, the
/// invoice rows, the picker items and the invoice detail (header, lines with the add-line form,
/// totals and the lifecycle commands of InvoiceDetailViewModel).
/// </summary>
public partial class InvoicesView
{
    /// <summary>
    /// A single-row UniformGrid gives every month tab the same width across the strip.
    /// </summary>
    private static Panel BuildMonthsItemsPanel() => new UniformGrid { Rows = 1 };

    private static TextBlock BuildMonthTabHeader() => Bound(new TextBlock(), TextBlock.TextProperty, "TabHeader");

    /// <summary>
    /// The fixed column widths line up the rows like a table. Only the name column (*) stretches.
    /// The Cell indexes 0 to 5 must match this list.
    /// </summary>
    private static Control BuildInvoiceRow() => new Grid
    {
        ColumnDefinitions = new ColumnDefinitions("90,*,160,80,90,110"),
        Margin = new Thickness(12, 6),
        Children =
        {
            Cell("IssueDateDisplay", 0),
            Cell("DisplayName", 1),
            Cell("Number", 2),
            Cell("Type", 3),
            Cell("Status", 4),
            Cell("GrossTotal", 5, HorizontalAlignment.Right),
        },
    };

    private static TextBlock BuildInvoiceTypeOptionItem() => Bound(new TextBlock(), TextBlock.TextProperty, "Label");

    private static TextBlock BuildCustomerPickerItem() => Bound(new TextBlock(), TextBlock.TextProperty, "DisplayName");

    private static TextBlock BuildPaymentMethodOptionItem() => Bound(new TextBlock(), TextBlock.TextProperty, "Label");

    /// <summary>
    /// Every path below is resolved against the detail view model set as DataContext. The line and
    /// payment templates resolve against their own rows.
    /// </summary>
    private static Control BuildInvoiceDetail()
    {
        var root = new StackPanel { Spacing = 12 };

        root.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12,
            Children =
            {
                Bound(new TextBlock { FontSize = 20, FontWeight = FontWeight.Bold }, TextBlock.TextProperty, "Number"),
                Bound(new TextBlock { VerticalAlignment = VerticalAlignment.Center }, TextBlock.TextProperty, "IssueDate"),
                Bound(new TextBlock { VerticalAlignment = VerticalAlignment.Center }, TextBlock.TextProperty, "Status"),
            },
        });
        root.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, "CustomerDisplayName"));
        root.Children.Add(BuildHeaderEditors());

        var error = Bound(new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "ErrorMessage");
        // With a null or empty ErrorMessage the text is hidden and takes no space.
        error.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        root.Children.Add(error);

        root.Children.Add(new TextBlock { Text = "Righe", FontSize = 15, FontWeight = FontWeight.SemiBold });
        // Row buttons find this ItemsControl through FromDetail, because it is their nearest
        // ItemsControl ancestor. Its DataContext is the detail, so edit and remove reach the
        // detail's commands.
        root.Children.Add(new ItemsControl
        {
            Name = "InvoiceLines",
            [!ItemsControl.ItemsSourceProperty] = new Binding("Lines"),
            ItemTemplate = new FuncDataTemplate<InvoiceLineRowViewModel>((_, _) => new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("40,*,80,100,70,110,Auto"),
                Children =
                {
                    Cell("LineNumber", 0),
                    Cell("Description", 1),
                    Cell("Quantity", 2, HorizontalAlignment.Right),
                    Cell("UnitPrice", 3, HorizontalAlignment.Right),
                    Cell("VatRate", 4, HorizontalAlignment.Right),
                    Cell("LineTotal", 5, HorizontalAlignment.Right),
                    Placed(BuildLineRowActions(), 6),
                },
            }),
        });

        var addLine = Bound(new Button { Content = "Aggiungi riga" }, Button.CommandProperty, "StartAddLineCommand");
        // The button is hidden while the invoice is not editable. Whether the command can run is
        // left to StartAddLineCommand.
        addLine.Bind(Visual.IsVisibleProperty, new Binding("IsEditable"));
        root.Children.Add(addLine);

        // Visibility follows IsAddingLine, while the content follows AddLineForm. The template
        // applies only when that content is an AddInvoiceLineFormViewModel, and only this form
        // gets the catalog picker.
        root.Children.Add(new ContentControl
        {
            [!Visual.IsVisibleProperty] = new Binding("IsAddingLine"),
            [!ContentControl.ContentProperty] = new Binding("AddLineForm"),
            ContentTemplate = new FuncDataTemplate<AddInvoiceLineFormViewModel>((_, _) => BuildAddLineForm("Nuova riga", productPicker: true)),
        });
        // The same builder serves the edit form, so EditInvoiceLineFormViewModel must expose the
        // same property and command names.
        root.Children.Add(new ContentControl
        {
            [!Visual.IsVisibleProperty] = new Binding("IsEditingLine"),
            [!ContentControl.ContentProperty] = new Binding("EditLineForm"),
            ContentTemplate = new FuncDataTemplate<EditInvoiceLineFormViewModel>((_, _) => BuildAddLineForm("Modifica riga")),
        });

        // Four label/value rows that AddTotal fills in, with the amounts in the Auto column on the
        // right.
        var totals = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto") };
        AddTotal(totals, 0, "Imponibile", "TaxableAmount");
        AddTotal(totals, 1, "IVA", "TotalVat");
        AddTotal(totals, 2, "Totale lordo", "GrossTotal");
        AddTotal(totals, 3, "Netto a pagare", "NetPayable");
        root.Children.Add(totals);
        root.Children.Add(BuildTaxEditors());
        root.Children.Add(BuildPayments());

        // A WrapPanel lets the nine buttons flow onto further lines when the pane is narrow.
        var actions = new WrapPanel();
        // The third argument names the visibility flag. Null keeps a button always visible, as
        // with Valida XML, Anteprima and Scarica XML.
        actions.Children.Add(Action("Pronta per l'invio", "MarkReadyToSendCommand", "CanMarkReady"));
        actions.Children.Add(Action("Valida XML", "ValidateXsdCommand", null));
        // Sending to SDI and saving to a folder share IsReadyToSend, so they appear together.
        actions.Children.Add(Action("Invia a SDI", "SendToSdiCommand", "IsReadyToSend"));
        actions.Children.Add(Action("Salva nella cartella", "SaveToFolderCommand", "IsReadyToSend"));
        actions.Children.Add(Action("Anteprima", "PreviewXmlCommand", null));
        actions.Children.Add(Action("Scarica XML", "DownloadXmlCommand", null));
        actions.Children.Add(Action("Accetta", "AcceptCommand", "CanAcceptReject"));
        actions.Children.Add(Action("Rifiuta", "RejectCommand", "CanAcceptReject"));
        actions.Children.Add(Action("Annulla fattura", "CancelInvoiceCommand", "CanCancel"));
        root.Children.Add(actions);

        // The answers of "Valida XML" (green when the XML is valid) and "Invia a SDI", whose outcome
        // can be copied.
        var validation = ErrorText("XsdValidationMessage");
        // This binding replaces ErrorText's fixed red: true turns the text ForestGreen and false
        // turns it Firebrick. ErrorText's binding still hides the message while it is empty.
        validation.Bind(TextBlock.ForegroundProperty, new Binding("XsdValidationSuccess")
        {
            Converter = new FuncValueConverter<bool, IBrush>(valid => valid ? Brushes.ForestGreen : Brushes.Firebrick),
        });
        root.Children.Add(validation);
        // The outcome text and its copy button are hidden together until HasSendOutcome is true.
        root.Children.Add(Editor("HasSendOutcome",
            Bound(new TextBlock { TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "SendOutcomeText"),
            Command("Copia esito", "CopySendOutcomeCommand")));

        return root;
    }

    /// <summary>
    /// The line form of both AddInvoiceLineFormViewModel and EditInvoiceLineFormViewModel, which
    /// share these names. Only the add form has the catalog picker: its button while the catalog
    /// module is on, then the categories and the chosen one's products; picking one fills the line.
    /// </summary>
    private static Control BuildAddLineForm(string title, bool productPicker = false)
    {
        // MaxWidth keeps the form at 520 px even in a wide pane.
        var form = new StackPanel { Spacing = 8, MaxWidth = 520 };
        form.Children.Add(new TextBlock { Text = title, FontWeight = FontWeight.SemiBold });
        if (productPicker)
        {
            // Bound is applied twice here: Command binds the command, then Bound adds the
            // visibility on the same button.
            form.Children.Add(Bound(Command("Scegli dal catalogo", "OpenProductPickerCommand"), Visual.IsVisibleProperty, "IsProductPickerVisible"));
            // Categories show their Name. PickerProducts is expected to follow
            // PickerSelectedCategory, which is the view model's job.
            form.Children.Add(Editor("ShowProductPanel",
                Choice("PickerCategories", "PickerSelectedCategory", "Name"),
                new ItemsControl
                {
                    [!ItemsControl.ItemsSourceProperty] = new Binding("PickerProducts"),
                    ItemTemplate = new FuncDataTemplate<ProductDto>((_, _) => new Button
                    {
                        [!ContentControl.ContentProperty] = new Binding("Name"),
                        [!Button.CommandProperty] = FromDetail("SelectProductCommand"),
                        [!Button.CommandParameterProperty] = new Binding(),
                    }),
                }));
        }
        form.Children.Add(Bound(new TextBox { Name = "LineDescriptionBox", Watermark = "Descrizione" }, TextBox.TextProperty, "LineDescription"));
        // Minimum 0 stops the spinner from going below zero.
        form.Children.Add(Bound(new NumericUpDown { Name = "LineQuantityBox", Minimum = 0 }, NumericUpDown.ValueProperty, "Quantity"));
        // FormatString shows the unit price with two decimals, for example 12.5 as 12.50.
        form.Children.Add(Bound(new NumericUpDown { Name = "LineUnitPriceBox", Minimum = 0, FormatString = "0.00" }, NumericUpDown.ValueProperty, "UnitPrice"));
        var rate = Bound(new ComboBox(), ItemsControl.ItemsSourceProperty, "VatRateOptions");
        // The selected rate object itself is written to SelectedVatRate.
        rate.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedVatRate"));
        form.Children.Add(rate);
        var nature = Bound(new ComboBox(), ItemsControl.ItemsSourceProperty, "VatNatureOptions");
        nature.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedVatNature"));
        // The nature chooser appears only when IsVatNatureRequired is true. Its selection binding
        // stays in place while it is hidden.
        nature.Bind(Visual.IsVisibleProperty, new Binding("IsVatNatureRequired"));
        form.Children.Add(nature);
        form.Children.Add(Bound(new TextBlock { Foreground = Brushes.Firebrick }, TextBlock.TextProperty, "ErrorMessage"));
        form.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children =
            {
                Bound(new Button { Name = "SaveLineButton", Content = "Salva riga" }, Button.CommandProperty, "SaveCommand"),
                Bound(new Button { Content = "Annulla" }, Button.CommandProperty, "CancelCommand"),
            },
        });
        return form;
    }

    /// <summary>
    /// Places the label in column 0 and the bold bound amount in column 1 of the same row.
    /// </summary>
    private static void AddTotal(Grid grid, int row, string label, string path)
    {
        grid.Children.Add(new TextBlock { Text = label, [Grid.RowProperty] = row });
        grid.Children.Add(Bound(new TextBlock { [Grid.RowProperty] = row, [Grid.ColumnProperty] = 1, FontWeight = FontWeight.SemiBold }, TextBlock.TextProperty, path));
    }

    /// <summary>
    /// When visiblePath is null no binding is added, so IsVisible keeps its default of true.
    /// </summary>
    private static Button Action(string text, string commandPath, string? visiblePath)
    {
        var button = Bound(new Button { Content = text, Margin = new Thickness(0, 0, 8, 8) }, Button.CommandProperty, commandPath);
        if (visiblePath is not null)
            button.Bind(Visual.IsVisibleProperty, new Binding(visiblePath));
        return button;
    }

    /// <summary>
    /// Column index and alignment decide placement; the text is vertically centred within the row.
    /// </summary>
    private static TextBlock Cell(string path, int column, HorizontalAlignment alignment = HorizontalAlignment.Left) =>
        Bound(new TextBlock { [Grid.ColumnProperty] = column, HorizontalAlignment = alignment, VerticalAlignment = VerticalAlignment.Center }, TextBlock.TextProperty, path);

    /// <summary>
    /// Sets Grid.Column on a control that was built elsewhere and returns it, so it can sit inside
    /// a collection initializer.
    /// </summary>
    private static Control Placed(Control control, int column)
    {
        Grid.SetColumn(control, column);
        return control;
    }

    /// <summary>
    /// Returns the same control typed as T, so calls can be nested, as with Bound(Bound(...))
    /// binding text and then visibility. The path is relative to the inherited DataContext.
    /// </summary>
    private static T Bound<T>(T control, AvaloniaProperty property, string path) where T : Control
    {
        control.Bind(property, new Binding(path));
        return control;
    }
}
