/*
 * Builds, in code, the Avalonia editor for a patient's emergency contacts. It has a heading, a
 * list rendered from the surrounding data context's Contacts collection, and a button bound to
 * AddContactCommand. Each list item becomes a bordered card whose text boxes bind to the row view
 * model's properties. The card's remove button reaches back up to the list's data context, so the
 * data context this editor is placed under must expose Contacts, AddContactCommand and
 * RemoveContactCommand.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.Converters;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles
{
    public partial class PatientFileDetailView : UserControl
    {
        /// <summary>
        /// Each call creates a new, unbound control tree. The bindings resolve only once the
        /// control is attached under a data context.
        /// </summary>
        private static Control BuildContattiEmergenzaEditor() => EmergencyContactsLayout.BuildEmergencyContactsEditor();

        private static partial class EmergencyContactsLayout
        {
            /// <summary>
            /// Returns a new converter on every call, so callers never share one instance.
            /// </summary>
            public static EnumConverter BuildEnumConverter()
            {
                return new EnumConverter();
            }

            public static Control BuildEmergencyContactsEditor()
            {
                var panel = new StackPanel { Spacing = 10 };

                panel.Children.Add(new TextBlock
                {
                    Text = "Contatti",
                    FontWeight = FontWeight.SemiBold
                });

                var contacts = new ItemsControl();
                contacts.Bind(ItemsControl.ItemsSourceProperty, new Binding("Contacts"));
                // Both template arguments are ignored. The row's bindings work because the
                // generated item container supplies the EmergencyContactRowViewModel as the row's
                // DataContext.
                contacts.ItemTemplate = new FuncDataTemplate<EmergencyContactRowViewModel>(
                    (_, _) => BuildEmergencyContactRow());
                panel.Children.Add(contacts);

                var addButton = new Button
                {
                    Content = "Aggiungi contatto",
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // Resolved against the same inherited DataContext that supplies Contacts, not
                // against any row.
                addButton.Bind(Button.CommandProperty, new Binding("AddContactCommand"));
                panel.Children.Add(addButton);

                return panel;
            }

            public static Control BuildEmergencyContactRow()
            {
                var border = new Border
                {
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    CornerRadius = new CornerRadius(6, 6, 6, 6),
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(0, 0, 0, 8)
                };
                // Binds to a resource observable rather than looking the brush up once. The brush
                // therefore resolves after the border joins the tree and follows later changes to
                // that resource.
                border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("CardStrokeColorDefaultBrush"));

                var content = new StackPanel { Spacing = 8 };
                border.Child = content;

                // The star column lets the fields fill the width while the Auto column fits the
                // remove button. There is one Auto row per field: name, relationship, phone and
                // notes.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto")
                };
                content.Children.Add(grid);

                var fullName = new TextBox { PlaceholderText = "Nome completo" };
                Grid.SetRow(fullName, 0);
                Grid.SetColumn(fullName, 0);
                fullName.Bind(TextBox.TextProperty, new Binding("FullName"));
                grid.Children.Add(fullName);

                var removeButton = new Button
                {
                    Content = "Rimuovi",
                    Margin = new Thickness(8, 0, 0, 0)
                };
                Grid.SetRow(removeButton, 0);
                Grid.SetColumn(removeButton, 1);
                // The row's own DataContext is the contact, which has no remove command. The
                // binding therefore walks the logical tree to the nearest ItemsControl and reads
                // RemoveContactCommand from its DataContext. Outside an ItemsControl the path
                // finds no ancestor and the button gets no command.
                removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveContactCommand")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                    {
                        AncestorType = typeof(ItemsControl),
                        Tree = TreeType.Logical
                    }
                });
                // A path-less binding passes the row's own DataContext, the contact view model, as
                // the parameter, telling the command which contact to remove.
                removeButton.Bind(Button.CommandParameterProperty, new Binding());
                grid.Children.Add(removeButton);

                var relationship = new TextBox
                {
                    PlaceholderText = "Relazione",
                    Margin = new Thickness(0, 6, 0, 0)
                };
                Grid.SetRow(relationship, 1);
                Grid.SetColumn(relationship, 0);
                relationship.Bind(TextBox.TextProperty, new Binding("Relationship"));
                grid.Children.Add(relationship);

                var phone = new TextBox
                {
                    PlaceholderText = "Telefono",
                    Margin = new Thickness(0, 6, 0, 0)
                };
                Grid.SetRow(phone, 2);
                Grid.SetColumn(phone, 0);
                phone.Bind(TextBox.TextProperty, new Binding("Phone"));
                grid.Children.Add(phone);

                var notes = new TextBox
                {
                    PlaceholderText = "Note",
                    Margin = new Thickness(0, 6, 0, 0)
                };
                Grid.SetRow(notes, 3);
                Grid.SetColumn(notes, 0);
                notes.Bind(TextBox.TextProperty, new Binding("Notes"));
                grid.Children.Add(notes);

                // Returns the border rather than the grid, so every item gets the card frame and
                // the 8-unit bottom margin that spaces the cards apart.
                return border;
            }
        }
    }
}
