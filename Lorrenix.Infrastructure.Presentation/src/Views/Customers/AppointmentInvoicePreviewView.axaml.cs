/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Customers;

public partial class AppointmentInvoicePreviewView : UserControl
{
    public AppointmentInvoicePreviewView()
    {
        InitializeComponent();
    }
}
