/*
 * Code-behind for an Avalonia user control whose constructor only builds its control tree from the
 * paired markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Lorrenix.Infrastructure.Presentation.ViewModels.Agent;
using Semi.Avalonia;

namespace Lorrenix.Infrastructure.Presentation.Views.Agent;

public partial class AgentChatView : UserControl
{
    public AgentChatView()
    {
        // Named child controls stay unset until this call loads the markup, so it must come first.
        InitializeComponent();
    }
}
