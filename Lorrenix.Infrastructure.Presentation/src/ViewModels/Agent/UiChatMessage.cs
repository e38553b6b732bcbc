using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

/// <summary>
/// One bubble of the chat. Content grows while the assistant streams its reply; IsLoading shows
/// the placeholder until the first token arrives.
/// </summary>
public sealed partial class UiChatMessage : ObservableObject
{
    public UiChatSender Sender { get; }

    [ObservableProperty]
    private string _content;

    [ObservableProperty]
    private bool _isLoading;

    public bool IsUser => Sender == UiChatSender.User;
    public bool IsAssistant => Sender == UiChatSender.Assistant;

    public UiChatMessage(UiChatSender sender, string content)
    {
        Sender = sender;
        _content = content;
    }
}
