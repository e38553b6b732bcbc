/*
 * Tells apart chat messages written by the user and by the assistant.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

public enum UiChatSender
{
    User,
    Assistant
}
