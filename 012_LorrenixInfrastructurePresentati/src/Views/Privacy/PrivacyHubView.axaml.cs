using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

public partial class PrivacyHubView : UserControl
{
    public PrivacyHubView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the matching .axaml layout into this control at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
