/*
 * Avalonia user control whose constructor only loads its markup layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Settings;

public partial class GoogleCalendarDeviceCodeDialogView : UserControl
{
    public GoogleCalendarDeviceCodeDialogView()
    {
        // Without this call, the paired AXAML content never appears.
        InitializeComponent();
    }
}
