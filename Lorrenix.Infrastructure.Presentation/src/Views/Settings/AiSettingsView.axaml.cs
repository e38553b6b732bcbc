/*
 * Code-behind of the AI settings control; the constructor loads its markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Settings;

public partial class AiSettingsView : UserControl
{
    public AiSettingsView()
    {
        InitializeComponent();
    }
}
