/*
 * Avalonia user control that shows its layout from AXAML markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.RemoteAccess;

public partial class LanPairingView : UserControl
{
    public LanPairingView()
    {
        // Loads the markup's controls; without this call the view stays empty.
        InitializeComponent();
    }
}
