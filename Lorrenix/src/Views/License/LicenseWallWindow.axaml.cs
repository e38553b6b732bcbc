/*
 * Avalonia window whose constructor only loads its markup layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.License;

public partial class LicenseWallWindow : Window
{
    public LicenseWallWindow()
    {
        InitializeComponent();
    }
}
