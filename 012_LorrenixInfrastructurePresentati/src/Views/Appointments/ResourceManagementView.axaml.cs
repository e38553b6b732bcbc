using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class ResourceManagementView : UserControl
{
    /// <summary>
    /// Code-behind for the resource management screen; layout comes from the matching AXAML file.
    /// </summary>
    public ResourceManagementView()
    {
        // Must run before any named controls are accessed.
        InitializeComponent();
    }
}
