using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

namespace Lorrenix.Infrastructure.Presentation.Views.Invoices;

public partial class InvoicesView : UserControl
{
    public InvoicesView() => InitializeComponent();

    /// <summary>
    /// Closes whichever overlay is open when the user presses outside it. The view model's
    /// CanExecute on each close command acts as the "is it open" test, so nothing happens unless a
    /// popup is shown.
    /// </summary>
    // The payment popup and row menu this closes exist in no version of InvoicesViewModel or of
    // this view: kept out of the build.
#if false
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        // The view can be created before a view model is attached. Until then there is nothing to
        // close, so the press is ignored.
        if (DataContext is not InvoicesViewModel vm)
        {
            return;
        }

        // The payment popup is handled first, and a press outside it returns at once, so a single
        // click closes only one of the two overlays even if the row menu is also open.
        if (vm.ClosePaymentPopupCommand.CanExecute(null))
        {
            var position = e.GetPosition(this);
            // IsPopupVisible takes the pointer position relative to this control. Both checks pass
            // "this" to GetPosition, so the position and the popup bounds must stay in the same
            // coordinate space.
            if (!IsPopupVisible(nameof(PaymentPopup), position))
            {
                vm.ClosePaymentPopupCommand.Execute(null);
                return;
            }
        }

        if (vm.CloseRowMenuCommand.CanExecute(null))
        {
            var position = e.GetPosition(this);
            if (!IsPopupVisible(nameof(RowActionsMenu), position))
            {
                vm.CloseRowMenuCommand.Execute(null);
            }
        }
    }
#endif

    /// <summary>
    /// Builds the new-invoice form entirely in code. Every field is bound by a property-name
    /// string, so renaming a view model property breaks the binding silently at runtime rather than
    /// at compile time.
    /// </summary>
    private static Control BuildCreateInvoiceForm()
    {
        var root = new StackPanel { MaxWidth = 390, Spacing = 16 };

        root.Children.Add(new TextBlock
        {
            Text = "Nuova fattura",
            FontSize = 18,
            FontWeight = FontWeight.Bold
        });

        root.Children.Add(CreateInvoiceDetailsCard());
        root.Children.Add(CreateErrorBanner());

        // The payment card further down binds its visibility to the same IsAlreadyPaid property.
        // Ticking this box reveals the payment fields, and clearing it hides them without clearing
        // the values.
        var alreadyPaidCheckBox = new CheckBox { Content = "Fattura già incassata", FontSize = 13 };
        alreadyPaidCheckBox.Bind(CheckBox.IsCheckedProperty, new Binding("IsAlreadyPaid"));
        root.Children.Add(alreadyPaidCheckBox);

        root.Children.Add(CreatePaymentCard());
        root.Children.Add(CreateFormActions());

        return root;
    }

    private static Border CreateInvoiceDetailsCard()
    {
        var content = new StackPanel { Spacing = 12 };

        content.Children.Add(CreateSectionHeader("Intestazione", 13));

        var documentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("140,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,Auto")
        };

        documentGrid.Children.Add(CreateFormLabel("Tipo documento *", 0));

        var invoiceTypeComboBox = new ComboBox
        {
            Margin = new Thickness(0, 0, 0, 8),
            ItemTemplate = new FuncDataTemplate<InvoiceTypeOption>((_, _) => BuildInvoiceTypeOptionItem())
        };
        invoiceTypeComboBox.Bind(ComboBox.SelectedItemProperty, new Binding("InvoiceType"));
        invoiceTypeComboBox.Bind(ComboBox.ItemsSourceProperty, new Binding("InvoiceTypes"));
        PlaceInGrid(invoiceTypeComboBox, 0, 1);
        documentGrid.Children.Add(invoiceTypeComboBox);

        documentGrid.Children.Add(CreateFormLabel("Numero", 1));

        // The placeholder tells the user that an empty number is allowed and is filled in
        // automatically. The form itself never requires it.
        var numberTextBox = CreateTextBox("Number", "Lascia vuoto per generare automaticamente");
        numberTextBox.Margin = new Thickness(0, 0, 0, 8);
        PlaceInGrid(numberTextBox, 1, 1);
        documentGrid.Children.Add(numberTextBox);

        documentGrid.Children.Add(CreateFormLabel("Data emissione *", 2));

        var issueDateTextBox = CreateTextBox("IssueDateText", "gg/mm/aaaa");
        issueDateTextBox.Margin = new Thickness(0, 0, 0, 8);
        PlaceInGrid(issueDateTextBox, 2, 1);
        documentGrid.Children.Add(issueDateTextBox);

        documentGrid.Children.Add(CreateFormLabel("Valuta", 3));

        var currencyTextBox = CreateTextBox("Currency", "EUR");
        // MaxLength only limits typing to three characters. It does not check that the text is a
        // valid currency code.
        currencyTextBox.MaxLength = 3;
        currencyTextBox.Margin = new Thickness(0, 0, 0, 8);
        PlaceInGrid(currencyTextBox, 3, 1);
        documentGrid.Children.Add(currencyTextBox);

        content.Children.Add(documentGrid);
        content.Children.Add(new Separator());
        content.Children.Add(CreateSectionHeader("Cliente", 13));

        // ContainsOrdinal matches anywhere in DisplayName and is case-sensitive. Text,
        // SelectedItem and ItemsSource are all bound, so the view model sees both free text and a
        // picked customer.
        var customerPicker = new AutoCompleteBox
        {
            FilterMode = AutoCompleteFilterMode.ContainsOrdinal,
            ValueMemberBinding = new Binding("DisplayName"),
            PlaceholderText = "Cerca anagrafica...",
            ItemTemplate = new FuncDataTemplate<CustomerPickerItem>((_, _) => BuildCustomerPickerItem())
        };
        customerPicker.Bind(AutoCompleteBox.ItemsSourceProperty, new Binding("Customers"));
        customerPicker.Bind(AutoCompleteBox.SelectedItemProperty, new Binding("SelectedCustomer"));
        customerPicker.Bind(AutoCompleteBox.TextProperty, new Binding("CustomerSearchText"));
        content.Children.Add(customerPicker);

        var customerKindPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };

        var personRadioButton = new RadioButton { Content = "Persona fisica", FontSize = 12 };
        // The "!" prefix negates the bound boolean. This radio button is checked exactly when
        // IsCompany is false. Setting it true writes false back, so the two buttons stay mutually
        // exclusive through the single IsCompany property rather than through a group name.
        personRadioButton.Bind(RadioButton.IsCheckedProperty, new Binding("!IsCompany"));
        customerKindPanel.Children.Add(personRadioButton);

        var companyRadioButton = new RadioButton { Content = "Azienda / Ente", FontSize = 12 };
        companyRadioButton.Bind(RadioButton.IsCheckedProperty, new Binding("IsCompany"));
        customerKindPanel.Children.Add(companyRadioButton);

        content.Children.Add(customerKindPanel);

        var personNameGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*") };
        // The name fields and the company name field are shown in turn by IsCompany and its
        // negation. Both stay bound, so values typed into the hidden set are kept in the view
        // model.
        personNameGrid.Bind(Visual.IsVisibleProperty, new Binding("!IsCompany"));

        var firstNameTextBox = CreateTextBox("TempFirstName", "Nome");
        firstNameTextBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(firstNameTextBox, 0);
        personNameGrid.Children.Add(firstNameTextBox);

        var lastNameTextBox = CreateTextBox("TempLastName", "Cognome");
        Grid.SetColumn(lastNameTextBox, 1);
        personNameGrid.Children.Add(lastNameTextBox);

        content.Children.Add(personNameGrid);

        var companyNameTextBox = CreateTextBox("TempCompanyName", "Ragione sociale");
        companyNameTextBox.Bind(Visual.IsVisibleProperty, new Binding("IsCompany"));
        content.Children.Add(companyNameTextBox);

        var taxGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*") };

        var fiscalCodeTextBox = CreateTextBox("TempFiscalCode", "Cod. Fiscale");
        fiscalCodeTextBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(fiscalCodeTextBox, 0);
        taxGrid.Children.Add(fiscalCodeTextBox);

        var vatNumberTextBox = CreateTextBox("TempVatId", "P.IVA");
        Grid.SetColumn(vatNumberTextBox, 1);
        taxGrid.Children.Add(vatNumberTextBox);

        content.Children.Add(taxGrid);
        content.Children.Add(CreateTextBox("TempStreet", "Via / Piazza..."));

        // Columns of 65, star and 50 keep the postal code and province narrow and give the
        // remaining width to the city.
        var cityGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("65,*,50"),
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        var postalCodeTextBox = CreateTextBox("TempPostalCode", "CAP");
        postalCodeTextBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(postalCodeTextBox, 0);
        cityGrid.Children.Add(postalCodeTextBox);

        var cityTextBox = CreateTextBox("TempCity", "Città");
        cityTextBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(cityTextBox, 1);
        cityGrid.Children.Add(cityTextBox);

        var provinceTextBox = CreateTextBox("TempProvince", "Pr.");
        // Province codes are limited to two characters and the SDI code below to seven. These are
        // input caps only, and no format is checked here.
        provinceTextBox.MaxLength = 2;
        Grid.SetColumn(provinceTextBox, 2);
        cityGrid.Children.Add(provinceTextBox);

        content.Children.Add(cityGrid);
        content.Children.Add(CreateTextBox("TempEmail", "E-mail (opzionale)"));

        var deliveryGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        var sdiCodeTextBox = CreateTextBox("TempSdiCode", "Codice SDI (opz.)");
        sdiCodeTextBox.MaxLength = 7;
        sdiCodeTextBox.Margin = new Thickness(0, 0, 4, 0);
        Grid.SetColumn(sdiCodeTextBox, 0);
        deliveryGrid.Children.Add(sdiCodeTextBox);

        var pecTextBox = CreateTextBox("TempPecAddress", "PEC destinatario (opz.)");
        Grid.SetColumn(pecTextBox, 1);
        deliveryGrid.Children.Add(pecTextBox);

        content.Children.Add(deliveryGrid);

        return new Border
        {
            Classes = { "card" },
            Child = content
        };
    }

    /// <summary>
    /// The banner shows only while InvoiceFormError is neither null nor empty. Clearing the message
    /// to either value hides it.
    /// </summary>
    private static Border CreateErrorBanner()
    {
        var banner = new Border
        {
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(12, 8, 12, 8)
        };
        // Bound through a resource observable rather than a one-time lookup, so the brush follows
        // theme changes at runtime.
        BindResource(banner, Border.BackgroundProperty, "SystemFillColorCriticalBackgroundBrush");
        banner.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage")
        {
            Converter = StringConverters.IsNotNullOrEmpty
        });

        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        content.Children.Add(new SymbolIcon
        {
            Symbol = Symbol.ErrorCircle,
            FontSize = 16,
            VerticalAlignment = VerticalAlignment.Center
        });

        var message = new TextBlock
        {
            FontWeight = FontWeight.Medium,
            VerticalAlignment = VerticalAlignment.Center
        };
        message.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        content.Children.Add(message);

        banner.Child = content;
        return banner;
    }

    private static Border CreatePaymentCard()
    {
        var card = new Border
        {
            Classes = { "card" },
            Padding = new Thickness(12)
        };
        card.Bind(Visual.IsVisibleProperty, new Binding("IsAlreadyPaid"));

        var content = new StackPanel { Spacing = 8 };
        content.Children.Add(CreateSectionHeader("Dati incasso", 12));

        // The 8-pixel middle column is a gutter. The method sits in column 0 and the date in
        // column 2, with labels in row 0 above their inputs.
        var paymentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,8,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto")
        };

        var methodLabel = CreateSmallLabel("Metodo");
        PlaceInGrid(methodLabel, 0, 0);
        paymentGrid.Children.Add(methodLabel);

        // The combo box binds the Value of each option to SelectedPaymentMethod, not the option
        // object itself. SelectedPaymentMethod must therefore hold an option's Value.
        var methodComboBox = new ComboBox
        {
            SelectedValueBinding = new Binding("Code"),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            ItemTemplate = new FuncDataTemplate<PaymentMethodOption>((_, _) => BuildPaymentMethodOptionItem())
        };
        methodComboBox.Bind(ComboBox.ItemsSourceProperty, new Binding("PaymentMethods"));
        methodComboBox.Bind(ComboBox.SelectedValueProperty, new Binding("PaidMethodCode"));
        PlaceInGrid(methodComboBox, 1, 0);
        paymentGrid.Children.Add(methodComboBox);

        var dateLabel = CreateSmallLabel("Data incasso");
        PlaceInGrid(dateLabel, 0, 2);
        paymentGrid.Children.Add(dateLabel);

        var paymentDateTextBox = CreateTextBox("PaidDateText", "gg/mm/aaaa");
        PlaceInGrid(paymentDateTextBox, 1, 2);
        paymentGrid.Children.Add(paymentDateTextBox);

        content.Children.Add(paymentGrid);
        content.Children.Add(CreateTextBox("PaidCashRegister", "Cassa (opzionale, es. Cassa principale)..."));
        content.Children.Add(CreateTextBox("PaidDetails", "Dettagli pagamento (opzionale)..."));

        card.Child = content;
        return card;
    }

    private static StackPanel CreateFormActions()
    {
        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        // Disabling the panel disables all three buttons while a save runs. This blocks a second
        // create or a cancel in the middle of a save, on top of any CanExecute in the commands.
        actions.Bind(InputElement.IsEnabledProperty, new Binding("!IsSaving"));

        var createButton = new Button
        {
            Classes = { "accent" },
            Padding = new Thickness(16, 8, 16, 8),
            Content = CreateButtonContent(Symbol.DocumentAdd, "Crea fattura", FontWeight.SemiBold)
        };
        createButton.Bind(Button.CommandProperty, new Binding("SaveCommand"));
        actions.Children.Add(createButton);

        var createAndRegisterButton = new Button
        {
            Padding = new Thickness(16, 8, 16, 8),
            Content = CreateButtonContent(Symbol.PersonAdd, "Crea fattura e registra cliente", null)
        };
        createAndRegisterButton.Bind(Button.CommandProperty, new Binding("SaveAndRegisterCommand"));
        actions.Children.Add(createAndRegisterButton);

        var cancelButton = new Button
        {
            Padding = new Thickness(16, 8, 16, 8),
            Content = new TextBlock { Text = "Annulla" }
        };
        cancelButton.Bind(Button.CommandProperty, new Binding("CancelCommand"));
        actions.Children.Add(cancelButton);

        return actions;
    }

    /// <summary>
    /// A null font weight leaves the label at its inherited weight. Only the primary action passes
    /// SemiBold.
    /// </summary>
    private static StackPanel CreateButtonContent(Symbol symbol, string text, FontWeight? fontWeight)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        content.Children.Add(new SymbolIcon
        {
            Symbol = symbol,
            FontSize = 16,
            VerticalAlignment = VerticalAlignment.Center
        });

        var label = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center };
        if (fontWeight is { } weight)
        {
            label.FontWeight = weight;
        }

        content.Children.Add(label);
        return content;
    }

    private static TextBlock CreateSectionHeader(string text, double fontSize)
    {
        var header = new TextBlock
        {
            Text = text,
            FontSize = fontSize,
            FontWeight = FontWeight.SemiBold
        };
        BindResource(header, TextBlock.ForegroundProperty, "AccentTextFillColorPrimaryBrush");
        return header;
    }

    private static TextBlock CreateFormLabel(string text, int row)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        BindResource(label, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        PlaceInGrid(label, row, 0);
        return label;
    }

    private static TextBlock CreateSmallLabel(string text)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 11,
            Margin = new Thickness(0, 0, 0, 2)
        };
        BindResource(label, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        return label;
    }

    /// <summary>
    /// Every text box goes through here with a default binding mode. The Text property of a TextBox
    /// binds two-way by default in Avalonia, so edits flow back to the named property.
    /// </summary>
    private static TextBox CreateTextBox(string path, string placeholder)
    {
        var textBox = new TextBox { PlaceholderText = placeholder };
        textBox.Bind(TextBox.TextProperty, new Binding(path));
        return textBox;
    }

    private static void PlaceInGrid(Control control, int row, int column)
    {
        Grid.SetRow(control, row);
        Grid.SetColumn(control, column);
    }

    /// <summary>
    /// Binds the property to the resource's live value, so a theme switch updates it. If the key is
    /// missing, the resource observable yields no brush.
    /// </summary>
    private static void BindResource(Control control, AvaloniaProperty property, string resourceKey) =>
        control.Bind(property, control.GetResourceObservable(resourceKey));
}
