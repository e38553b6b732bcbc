/*
 * Avalonia user control code-behind; the constructor only loads the control's XAML-defined layout.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Settings;

public partial class BodyChartCustomViewsSettingsView : UserControl
{
    public BodyChartCustomViewsSettingsView()
    {
        this.InitializeComponent();
    }
}
