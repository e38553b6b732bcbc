/*
 * Code-behind for a settings view whose theme buttons switch the whole application's theme
 * variant, using the clicked button's Tag as the variant key.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Lorrenix.Infrastructure.Presentation.Controls.Settings;

public partial class AppSettingsView : UserControl
{
    public AppSettingsView()
    {
        InitializeComponent();
    }

    private void ChangeTheme_Click(object? sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        // A sender that is not a button, or a button without a Tag, falls back to "Light".
        var themeVariant = button?.Tag?.ToString() ?? "Light";
        
        if (Avalonia.Application.Current != null)
        {
            Avalonia.Application.Current.RequestedThemeVariant = new global::Avalonia.Styling.ThemeVariant(themeVariant, null);
        }
    }
}
