/*
 * Builds the inline editors of the invoice detail and the template for a payment row. Each editor
 * is a panel made by Editor that shows only while a view-model flag is true. A Start… button sets
 * that flag, and the Save and Annulla buttons run the matching commands. The view holds no state
 * of its own: what an editor shows, and when it opens or closes, comes from InvoiceDetailViewModel
 * or PaymentRowViewModel. The helpers at the end (FromDetail, Editor, Row, Field, Check, Command,
 * Choice and ErrorText) are also used by the detail part.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

/// <summary>
/// The editors of the invoice detail: number, issue date and customer of the header, line edit and
/// removal, the back-calculation from the net payable, stamp and withholding, rivalsa, and the
/// payment schedule with its rows (collect, edit, remove), bound to InvoiceDetailViewModel and
/// PaymentRowViewModel by their own names.
/// </summary>
public partial class InvoicesView
{
    private static Control BuildHeaderEditors()
    {
        // The three Start buttons are hidden together while IsEditable is false.
        var starts = new WrapPanel { [!Visual.IsVisibleProperty] = new Binding("IsEditable") };
        starts.Children.Add(Action("Modifica numero", "StartEditNumberCommand", null));
        starts.Children.Add(Action("Modifica data", "StartEditIssueDateCommand", null));
        starts.Children.Add(Action("Modifica cliente", "StartEditCustomerCommand", null));

        // ContainsOrdinal matches the typed text anywhere in DisplayName, so a fragment from the
        // middle of a name also finds it. The item template shows the same DisplayName.
        var picker = new AutoCompleteBox
        {
            FilterMode = AutoCompleteFilterMode.ContainsOrdinal,
            ValueMemberBinding = new Binding("DisplayName"),
            PlaceholderText = "Cerca anagrafica...",
            ItemTemplate = new FuncDataTemplate<CustomerPickerItem>((_, _) => BuildCustomerPickerItem()),
        };
        picker.Bind(AutoCompleteBox.ItemsSourceProperty, new Binding("Customers"));
        // The picked item and the raw typed text are bound separately, so the view model receives
        // both.
        picker.Bind(AutoCompleteBox.SelectedItemProperty, new Binding("SelectedCustomer"));
        picker.Bind(AutoCompleteBox.TextProperty, new Binding("CustomerSearchText"));

        return new StackPanel
        {
            Spacing = 8,
            Children =
            {
                starts,
                Editor("IsEditingNumber",
                    Field("NumberEditText", "Numero fattura", "NumberEditBox"),
                    Row(Command("Salva numero", "SaveNumberCommand"), Command("Annulla", "CancelEditNumberCommand"))),
                Editor("IsEditingIssueDate",
                    Field("IssueDateEditText", "gg/mm/aaaa", "IssueDateEditBox"),
                    Row(Command("Salva data", "SaveIssueDateCommand"), Command("Annulla", "CancelEditIssueDateCommand"))),
                Editor("IsEditingCustomer",
                    picker,
                    Check("Azienda / Ente", "IsCompany"),
                    Bound(Field("TempFirstName", "Nome"), Visual.IsVisibleProperty, "!IsCompany"),
                    Bound(Field("TempLastName", "Cognome"), Visual.IsVisibleProperty, "!IsCompany"),
                    Bound(Field("TempCompanyName", "Ragione sociale"), Visual.IsVisibleProperty, "IsCompany"),
                    Field("TempFiscalCode", "Cod. Fiscale"),
                    Field("TempVatId", "P.IVA"),
                    Field("TempCountryCode", "Paese P.IVA"),
                    Field("TempStreet", "Via / Piazza..."),
                    Field("TempStreetNumber", "Civico"),
                    Field("TempPostalCode", "CAP"),
                    Field("TempCity", "Città"),
                    Field("TempProvince", "Pr."),
                    Field("TempAddressCountry", "Paese"),
                    Field("TempEmail", "E-mail (opzionale)"),
                    Field("TempSdiCode", "Codice SDI (opz.)"),
                    Field("TempPecAddress", "PEC destinatario (opz.)"),
                    Row(Command("Salva cliente", "SaveCustomerCommand"),
                        Command("Salva e registra in anagrafica", "SaveAndRegisterCustomerCommand"),
                        Command("Annulla", "CancelEditCustomerCommand"))),
            },
        };
    }

    /// <summary>
    /// Edit and remove buttons of a line row; they run the detail's commands with the row (edit) or
    /// its line number (remove).
    /// </summary>
    private static Control BuildLineRowActions()
    {
        // Inside a line row the DataContext is the row. FromDetail reaches the detail through the
        // InvoiceLines list, and the empty Binding passes the row view model as the parameter.
        var edit = new Button
        {
            Content = "Modifica",
            [!Button.CommandProperty] = FromDetail("StartEditLineCommand"),
            [!Button.CommandParameterProperty] = new Binding(),
        };
        var remove = new Button
        {
            Content = "Elimina",
            [!Button.CommandProperty] = FromDetail("RemoveLineCommand"),
            [!Button.CommandParameterProperty] = new Binding("LineNumber"),
        };
        var actions = Row(edit, remove);
        // IsEditable lives on the detail, not on the line, so visibility also goes through
        // FromDetail.
        actions.Bind(Visual.IsVisibleProperty, FromDetail("IsEditable"));
        return actions;
    }

    private static Control BuildTaxEditors()
    {
        var starts = new WrapPanel { [!Visual.IsVisibleProperty] = new Binding("IsEditable") };
        starts.Children.Add(Action("Bollo e ritenuta", "StartEditBolloRitenutaCommand", null));
        starts.Children.Add(Action("Rivalsa / cassa", "StartEditRivalsaCommand", null));
        starts.Children.Add(Action("Calcola dal netto a pagare", "StartEditFromNetPayableCommand", null));

        return new StackPanel
        {
            Spacing = 8,
            Children =
            {
                Bound(Bound(new TextBlock(), TextBlock.TextProperty, "StampDisplay"), Visual.IsVisibleProperty, "HasStamp"),
                Bound(Bound(new TextBlock(), TextBlock.TextProperty, "WithholdingDisplay"), Visual.IsVisibleProperty, "HasWithholding"),
                Bound(Bound(new TextBlock(), TextBlock.TextProperty, "RivalsaDisplay"), Visual.IsVisibleProperty, "HasRivalsa"),
                starts,
                Editor("IsEditingBolloRitenuta",
                    Check("Marca da bollo (2,00 €)", "EditApplyStamp", "ApplyStampBox"),
                    Check("Ritenuta d'acconto", "EditApplyWithholding"),
                    Bound(Choice("WithholdingTypeOptions", "EditWithholdingType", null), Visual.IsVisibleProperty, "EditApplyWithholding"),
                    Bound(Field("EditWithholdingRate", "Aliquota % (es. 20.00)"), Visual.IsVisibleProperty, "EditApplyWithholding"),
                    Bound(Field("EditWithholdingReason", "Causale pagamento"), Visual.IsVisibleProperty, "EditApplyWithholding"),
                    ErrorText("BolloRitenutaError"),
                    Row(Command("Salva", "SaveBolloRitenutaCommand", "SaveBolloRitenutaButton"), Command("Annulla", "CancelEditBolloRitenutaCommand"))),
                Editor("IsEditingRivalsa",
                    Check("Applica rivalsa", "EditApplyRivalsa"),
                    Choice("RivalsaTipoCassaOptions", "EditRivalsaTipoCassa", "Label"),
                    Field("EditRivalsaRate", "Aliquota % (es. 4)"),
                    Choice("RivalsaVatRateOptions", "EditRivalsaVatRate", null),
                    Check("Soggetta a ritenuta", "EditRivalsaSubjectToWt"),
                    ErrorText("RivalsaError"),
                    Row(Command("Salva", "SaveRivalsaCommand"), Command("Annulla", "CancelEditRivalsaCommand"))),
                Editor("IsEditingFromNetPayable",
                    Field("EditTargetNetPayable", "Netto a pagare (es. 1000.00)"),
                    ErrorText("FromNetPayableError"),
                    Row(Command("Calcola", "CalculateFromNetPayableCommand"), Command("Annulla", "CancelEditFromNetPayableCommand"))),
            },
        };
    }

    private static Control BuildPayments()
    {
        // The combo writes the chosen method's Code to NewPaymentMethodCode, not the method
        // object, and shows each method's Label.
        var method = new ComboBox { SelectedValueBinding = new Binding("Code"), DisplayMemberBinding = new Binding("Label") };
        method.Bind(ItemsControl.ItemsSourceProperty, new Binding("PaymentMethods"));
        method.Bind(SelectingItemsControl.SelectedValueProperty, new Binding("NewPaymentMethodCode"));

        var starts = new WrapPanel();
        starts.Children.Add(Action("Aggiungi pagamento", "StartAddPaymentCommand", null));
        // The template chooser sits between its two buttons. Applica modello acts on whatever
        // SelectedTemplate holds.
        starts.Children.Add(Choice("Templates", "SelectedTemplate", "Label"));
        starts.Children.Add(Action("Applica modello", "ApplyTemplateCommand", null));

        return new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Pagamenti", FontSize = 15, FontWeight = FontWeight.SemiBold },
                new ItemsControl
                {
                    Name = "PaymentRows",
                    [!ItemsControl.ItemsSourceProperty] = new Binding("Payments"),
                    ItemTemplate = new FuncDataTemplate<PaymentRowViewModel>((_, _) => BuildPaymentRow()),
                },
                starts,
                Editor("IsAddingPayment",
                    method,
                    Field("NewPaymentAmountText", "Importo", "PaymentAmountBox"),
                    Field("NewPaymentDueDateText", "Scadenza (gg/mm/aaaa)"),
                    Field("NewPaymentIban", "IBAN (opzionale)"),
                    Field("NewPaymentBankName", "Banca (opzionale)"),
                    Check("Già incassato", "NewPaymentAlreadyPaid"),
                    Bound(Field("NewPaymentPaidDateText", "Data incasso (gg/mm/aaaa)"), Visual.IsVisibleProperty, "NewPaymentAlreadyPaid"),
                    Field("NewPaymentDetails", "Dettagli pagamento (opzionale)"),
                    Field("NewPaymentCashRegister", "Cassa (opzionale)"),
                    ErrorText("NewPaymentError"),
                    Row(Command("Salva pagamento", "SaveAddPaymentCommand", "SavePaymentButton"), Command("Annulla", "CancelAddPaymentCommand"))),
            },
        };
    }

    private static Control BuildPaymentRow() => new StackPanel
    {
        Spacing = 4,
        Children =
        {
            new Grid
            {
                // Method, due date, paid date (stretching), amount and the Auto-sized button
                // column.
                ColumnDefinitions = new ColumnDefinitions("140,100,*,110,Auto"),
                Children =
                {
                    Cell("MethodLabel", 0),
                    Cell("DueDateDisplay", 1),
                    Cell("PaidDateDisplay", 2),
                    Cell("AmountDisplay", 3, HorizontalAlignment.Right),
                    new StackPanel
                    {
                        [Grid.ColumnProperty] = 4,
                        Orientation = Orientation.Horizontal,
                        Spacing = 4,
                        Margin = new Thickness(8, 0, 0, 0),
                        Children =
                        {
                            Bound(Command("Incassa", "StartIncassaCommand"), Visual.IsVisibleProperty, "!IsPaid"),
                            Command("Modifica", "StartEditCommand"),
                            Command("Elimina", "RemoveCommand"),
                        },
                    },
                },
            },
            Editor("IsIncassing",
                Field("IncassoPaidDateText", "Data incasso (gg/mm/aaaa)"),
                Choice("MethodOptions", "IncassoSelectedMethod", "Label"),
                Field("IncassoDetails", "Dettagli pagamento (opzionale)"),
                Field("IncassoCashRegister", "Cassa (opzionale)"),
                ErrorText("IncassoError"),
                Row(Command("Conferma incasso", "SaveIncassaCommand"), Command("Annulla", "CancelIncassaCommand"))),
            Editor("IsEditing",
                Field("EditDueDateText", "Scadenza (gg/mm/aaaa)"),
                Field("EditAmountText", "Importo"),
                Choice("MethodOptions", "EditSelectedMethod", "Label"),
                Field("EditIban", "IBAN (opzionale)"),
                Field("EditBankName", "Banca (opzionale)"),
                ErrorText("EditError"),
                Row(Command("Salva", "SaveEditCommand"), Command("Annulla", "CancelEditCommand"))),
        },
    };

    /// <summary>
    /// A path on the invoice detail (or the add-line form, for its products) from inside a row
    /// template: it is the DataContext of the nearest ItemsControl, the list the row belongs to.
    /// </summary>
    private static Binding FromDetail(string path) => new("DataContext." + path)
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ItemsControl) },
    };

    /// <summary>
    /// Left-aligned and capped at 520 px. The children are added in the order given.
    /// </summary>
    private static StackPanel Editor(string visiblePath, params Control[] children)
    {
        var panel = new StackPanel { Spacing = 6, MaxWidth = 520, HorizontalAlignment = HorizontalAlignment.Left };
        panel.Bind(Visual.IsVisibleProperty, new Binding(visiblePath));
        panel.Children.AddRange(children);
        return panel;
    }

    private static StackPanel Row(params Control[] children)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        row.Children.AddRange(children);
        return row;
    }

    /// <summary>
    /// When name is null no usable control name is given.
    /// </summary>
    private static TextBox Field(string path, string placeholder, string? name = null) =>
        Bound(new TextBox { PlaceholderText = placeholder, Name = name }, TextBox.TextProperty, path);

    private static CheckBox Check(string text, string path, string? name = null) =>
        Bound(new CheckBox { Content = text, Name = name }, ToggleButton.IsCheckedProperty, path);

    private static Button Command(string text, string commandPath, string? name = null) =>
        Bound(new Button { Content = text, Name = name }, Button.CommandProperty, commandPath);

    /// <summary>
    /// A null labelPath shows each option's own ToString.
    /// </summary>
    private static ComboBox Choice(string itemsPath, string selectedPath, string? labelPath)
    {
        // The chosen option object is written to selectedPath.
        var box = Bound(new ComboBox { MinWidth = 200 }, ItemsControl.ItemsSourceProperty, itemsPath);
        box.Bind(SelectingItemsControl.SelectedItemProperty, new Binding(selectedPath));
        if (labelPath is not null)
            box.DisplayMemberBinding = new Binding(labelPath);
        return box;
    }

    private static TextBlock ErrorText(string path)
    {
        // Visibility follows the same path through IsNotNullOrEmpty, so an empty message takes no
        // space.
        var text = Bound(new TextBlock { Foreground = Brushes.Firebrick, TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, path);
        text.Bind(Visual.IsVisibleProperty, new Binding(path) { Converter = StringConverters.IsNotNullOrEmpty });
        return text;
    }
}
