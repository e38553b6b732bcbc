using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

/// <summary>
/// A customer's detail, found by the view locator for a CustomerDetailViewModel: on the Customers
/// page and as the selected patient's details on the patient-files page.
/// </summary>
public partial class CustomerDetailView : UserControl
{
    public CustomerDetailView()
    {
        InitializeComponent();
    }
}
