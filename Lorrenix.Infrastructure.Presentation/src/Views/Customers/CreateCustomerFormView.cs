using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

/// <summary>
/// The Customers page's new-customer form, found by the view locator for a
/// CreateCustomerFormViewModel shown elsewhere, as the new-patient form of the patient-files page.
/// </summary>
public sealed class CreateCustomerFormView : UserControl
{
    public CreateCustomerFormView() => Content = CustomersView.BuildNewCustomerForm();
}
