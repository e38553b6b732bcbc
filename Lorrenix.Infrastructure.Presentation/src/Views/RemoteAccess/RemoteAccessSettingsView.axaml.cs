/*
 * Code-behind for an Avalonia user control built from its XAML markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.RemoteAccess;

public partial class RemoteAccessSettingsView : UserControl
{
    /// <summary>
    /// Passing true makes the generated initializer load the XAML layout.
    /// </summary>
    public RemoteAccessSettingsView() => InitializeComponent(true);
}
