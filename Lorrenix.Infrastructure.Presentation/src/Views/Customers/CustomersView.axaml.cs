/*
 * Avalonia control that places a new-customer form in its host on construction.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class CustomersView : UserControl
{
    public CustomersView()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which loads the markup this host comes from.
        NewCustomerFormHost.Content = BuildNewCustomerForm();
    }
}
