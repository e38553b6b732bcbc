/*
 * Avalonia view; its controls come from its XAML file via InitializeComponent.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class AddContactFormView : UserControl
{
    public AddContactFormView()
    {
        InitializeComponent();
    }
}
