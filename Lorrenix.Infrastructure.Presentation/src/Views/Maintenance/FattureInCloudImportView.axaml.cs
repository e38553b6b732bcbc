/*
 * Code-behind of a user control; its constructor loads the control's markup layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Maintenance;

public partial class FattureInCloudImportView : UserControl
{
    public FattureInCloudImportView()
    {
        InitializeComponent();
    }
}
