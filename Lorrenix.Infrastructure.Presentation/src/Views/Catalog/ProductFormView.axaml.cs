/*
 * Code-behind for an Avalonia user control whose layout comes from its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.Catalog;

public partial class ProductFormView : UserControl
{
    public ProductFormView()
    {
        // Loads the markup; named child controls exist only after this call.
        InitializeComponent();
    }
}
