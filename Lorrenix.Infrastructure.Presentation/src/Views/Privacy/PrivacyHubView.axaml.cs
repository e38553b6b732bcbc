using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

public partial class PrivacyHubView : UserControl
{
    public PrivacyHubView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The view has no .axaml: its layout is built in code.
    /// </summary>
    private void InitializeComponent()
    {
        BuildLayout();
    }
}
