/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.License;

public partial class LicenseView : UserControl
{
    public LicenseView()
    {
        // Named child controls from the markup exist only after this call.
        InitializeComponent();
    }
}
