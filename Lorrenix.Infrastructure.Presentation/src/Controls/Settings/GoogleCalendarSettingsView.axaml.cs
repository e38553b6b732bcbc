/*
 * Code-behind that only loads the Google Calendar settings view's markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Controls.Settings;

public partial class GoogleCalendarSettingsView : UserControl
{
    public GoogleCalendarSettingsView()
    {
        InitializeComponent();
    }
}
