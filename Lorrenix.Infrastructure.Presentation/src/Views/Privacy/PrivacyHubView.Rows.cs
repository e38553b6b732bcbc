/*
 * Builds, in code, the row controls that the Privacy tab lists repeat for each item. Each row's
 * DataContext is its item, so plain paths such as "Notes" read the item. One binding instead
 * climbs to the enclosing ItemsControl to reach options held by the list's view model. The helpers
 * RowText and BuildConsentCategoryItem are shared across rows, and BuildConsentCategoryItem also
 * serves as a combo box item template. Several rows switch parts on and off by binding IsVisible
 * or IsEnabled to item flags.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Lorrenix.Infrastructure.Presentation.Converters;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

/// <summary>
/// Row templates of the Privacy tabs, which BuildLayout's tabs name: one row per listed item,
/// bound to the item's own view model or DTO.
/// </summary>
public partial class PrivacyHubView : UserControl
{
    private static Control BuildAuditEntryRow()
    {
        // Same six widths as the audit column headers.
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("160,140,170,180,100,*"), Margin = new Thickness(0, 2) };
        // The format shows day/month/year and 24-hour time, through the binding's StringFormat.
        row.Children.Add(Place(RowText("OccurredAt", "{0:dd/MM/yyyy HH:mm}"), 0, 0));
        row.Children.Add(Place(RowText("OperatorName"), 0, 1));
        var action = new TextBlock();
        // Action is an enum, so it goes through EnumConverter for its label rather than through a
        // format string.
        action.Bind(TextBlock.TextProperty, new Binding("Action") { Converter = EnumConverter.Instance });
        row.Children.Add(Place(action, 0, 2));
        row.Children.Add(Place(RowText("CustomerDisplayName"), 0, 3));
        row.Children.Add(Place(RowText("RelatedEntityType"), 0, 4));
        row.Children.Add(Place(RowText("Notes"), 0, 5));
        return row;
    }

    private static Control BuildDataSubjectRequestRow()
    {
        var status = new ComboBox { MinWidth = 140, ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildConsentCategoryItem()) };
        // The row's own DataContext is the request, so the status list is read from the
        // DataContext of the nearest ItemsControl ancestor, which is the list's view model. All
        // rows share that one option list.
        status.Bind(ItemsControl.ItemsSourceProperty, new Binding("DataContext.StatusOptions")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ItemsControl) }
        });
        // SelectedStatus is per request. UpdateStatusCommand is expected to apply it, since
        // choosing an option alone runs no command here.
        status.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedStatus"));

        var overdue = new TextBlock { Text = "Scaduta", VerticalAlignment = VerticalAlignment.Center };
        overdue.Bind(Visual.IsVisibleProperty, new Binding("IsOverdue"));
        var pseudonymize = CommandButton("Pseudonimizza", "PseudonymizeCommand");
        // The pseudonymize button appears only when the request's IsErasure flag is true.
        pseudonymize.Bind(Visual.IsVisibleProperty, new Binding("IsErasure"));

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        // Binding IsEnabled on the container disables the status combo box and all three buttons
        // together when CanModify is false. The info line and the overdue label stay readable.
        actions.Bind(InputElement.IsEnabledProperty, new Binding("CanModify"));
        actions.Children.Add(status);
        actions.Children.Add(CommandButton("Aggiorna stato", "UpdateStatusCommand"));
        actions.Children.Add(CommandButton("Proroga", "ExtendDeadlineCommand"));
        actions.Children.Add(pseudonymize);

        var info = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        info.Children.Add(RowText("CustomerDisplayName"));
        info.Children.Add(RowText("RequestTypeLabel"));
        info.Children.Add(RowText("ReceivedOn", "Ricevuta il {0:dd/MM/yyyy}"));
        info.Children.Add(RowText("Deadline", "Scadenza {0:dd/MM/yyyy}"));
        info.Children.Add(RowText("Status"));
        info.Children.Add(overdue);

        // The StatusError text sits below the actions, so a failed update shows under the row it
        // belongs to.
        return Card(new StackPanel { Spacing = 6, Children = { info, actions, ErrorText("StatusError") } });
    }

    private static Control BuildTreatmentRecordRow()
    {
        var delete = CommandButton("Elimina", "DeleteCommand");
        // In the vertical stack a child stretches across the card by default, so left alignment
        // keeps the button at its natural width.
        delete.HorizontalAlignment = HorizontalAlignment.Left;
        delete.Bind(Visual.IsVisibleProperty, new Binding("CanDelete"));

        var name = RowText("Name");
        name.FontWeight = Avalonia.Media.FontWeight.SemiBold;
        // The lines are wrapped RowText bindings with label formats. RetentionMonths = 24, for
        // example, reads "Conservazione: 24 mesi".
        return Card(new StackPanel
        {
            Spacing = 4,
            Children =
            {
                name,
                RowText("Purpose"),
                RowText("LegalBasis", "Base giuridica: {0}"),
                RowText("DataCategories", "Categorie dati: {0}"),
                RowText("SubjectCategories", "Categorie interessati: {0}"),
                RowText("Recipients", "Destinatari: {0}"),
                RowText("RetentionMonths", "Conservazione: {0} mesi"),
                delete,
                ErrorText("ErrorMessage")
            }
        });
    }

    /// <summary>
    /// Two stacks share one card, and only one is visible at a time. "view" binds to "!IsEditing",
    /// the negated flag, and "edit" binds to IsEditing. Flipping IsEditing through
    /// StartEditCommand, SaveEditCommand or CancelEditCommand swaps them with no rebuild.
    /// </summary>
    private static Control BuildConsentItemRow()
    {
        var view = new StackPanel { Spacing = 4 };
        view.Bind(Visual.IsVisibleProperty, new Binding("!IsEditing"));
        var category = BuildConsentCategoryItem();
        // The category text binds with no path, so giving it Category as DataContext makes it show
        // that enum's label.
        category.Bind(StyledElement.DataContextProperty, new Binding("Category"));
        var title = RowText("Title");
        title.FontWeight = Avalonia.Media.FontWeight.SemiBold;
        var mandatory = new TextBlock { Text = "Obbligatorio" };
        mandatory.Bind(Visual.IsVisibleProperty, new Binding("IsMandatory"));
        var active = new CheckBox { Content = "Attiva" };
        // IsActive is read one way, so a click does not write the property back. The change has to
        // go through ToggleActiveCommand, which CheckBox takes because it derives from Button.
        active.Bind(CheckBox.IsCheckedProperty, new Binding("IsActive") { Mode = BindingMode.OneWay });
        active.Bind(Button.CommandProperty, new Binding("ToggleActiveCommand"));
        view.Children.Add(category);
        view.Children.Add(title);
        view.Children.Add(RowText("Description"));
        view.Children.Add(mandatory);
        view.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { active, CommandButton("Modifica", "StartEditCommand"), CommandButton("Elimina", "DeleteCommand") }
        });

        var edit = new StackPanel { Spacing = 4 };
        edit.Bind(Visual.IsVisibleProperty, new Binding("IsEditing"));
        // The edit combo box uses the Categories and EditCategory paths. Its items get the same
        // enum-label template as the read-only category line.
        var editCategory = BoundComboBox("Categories", "EditCategory");
        editCategory.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildConsentCategoryItem());
        var editDescription = BoundTextBox("EditDescription");
        editDescription.AcceptsReturn = true;
        editDescription.Height = 80;
        var editMandatory = new CheckBox { Content = "Obbligatorio" };
        editMandatory.Bind(CheckBox.IsCheckedProperty, new Binding("EditIsMandatory"));
        edit.Children.Add(editCategory);
        edit.Children.Add(BoundTextBox("EditTitle"));
        edit.Children.Add(editDescription);
        edit.Children.Add(editMandatory);
        edit.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { CommandButton("Salva", "SaveEditCommand"), CommandButton("Annulla", "CancelEditCommand") }
        });

        // The error text sits outside both stacks, so it stays visible in view mode and in edit
        // mode.
        return Card(new StackPanel { Children = { view, edit, ErrorText("ErrorMessage") } });
    }

    /// <summary>
    /// Shows the bound enum value (the item itself) as its Italian label.
    /// </summary>
    private static TextBlock BuildConsentCategoryItem()
    {
        var text = new TextBlock();
        // A Binding with no path targets the DataContext itself. The same TextBlock therefore
        // works as a combo item, where the DataContext is the item, and as the consent category
        // line, where the DataContext is set to Category.
        text.Bind(TextBlock.TextProperty, new Binding { Converter = EnumConverter.Instance });
        return text;
    }

    /// <summary>
    /// A null format shows the value as is. With a format, the value fills {0}; ReceivedOn with
    /// "Ricevuta il {0:dd/MM/yyyy}" shows the date after that prefix.
    /// </summary>
    private static TextBlock RowText(string path, string? format = null)
    {
        var text = new TextBlock { TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        text.Bind(TextBlock.TextProperty, new Binding(path) { StringFormat = format });
        return text;
    }
}
