/*
 * Avalonia code-behind for a settings view; its constructor only loads the markup layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Settings;

public partial class ModulesSettingsView : UserControl
{
    public ModulesSettingsView()
    {
        InitializeComponent();
    }
}
