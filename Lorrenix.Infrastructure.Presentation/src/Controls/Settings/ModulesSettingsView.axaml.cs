/*
 * Code-behind that only loads the modules settings view's markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Controls.Settings;

public partial class ModulesSettingsView : UserControl
{
    public ModulesSettingsView()
    {
        InitializeComponent();
    }
}
