/*
 * Avalonia view with a XAML layout, loaded by InitializeComponent at construction.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class AddAddressFormView : UserControl
{
    public AddAddressFormView()
    {
        InitializeComponent();
    }
}
