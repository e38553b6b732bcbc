/*
 * Code-behind of the support control; the constructor loads its markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Support;

public partial class SupportView : UserControl
{
    public SupportView()
    {
        InitializeComponent();
    }
}
