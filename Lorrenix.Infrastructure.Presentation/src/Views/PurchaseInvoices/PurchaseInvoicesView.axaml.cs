/*
 * Avalonia user control whose layout and content come entirely from its paired markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PurchaseInvoices;

public partial class PurchaseInvoicesView : UserControl
{
    public PurchaseInvoicesView()
    {
        // Loads the controls from the markup, so it must run before they are used.
        InitializeComponent();
    }
}
