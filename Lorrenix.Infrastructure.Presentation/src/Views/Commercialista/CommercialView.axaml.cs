/*
 * Avalonia view; InitializeComponent loads its layout from the matching XAML.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Commercialista;

public partial class CommercialView : UserControl
{
    public CommercialView()
    {
        InitializeComponent();
    }
}
