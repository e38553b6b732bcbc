/*
 * Code-behind of the submissions control; the constructor loads its markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.TesseraSanitaria;

public partial class StsSubmissionsView : UserControl
{
    public StsSubmissionsView()
    {
        InitializeComponent();
    }
}
