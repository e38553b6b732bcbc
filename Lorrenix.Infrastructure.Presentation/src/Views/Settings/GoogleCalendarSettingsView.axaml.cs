/*
 * Avalonia user control with no logic beyond loading its paired markup at construction.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Settings;

public partial class GoogleCalendarSettingsView : UserControl
{
    public GoogleCalendarSettingsView()
    {
        InitializeComponent();
    }
}
