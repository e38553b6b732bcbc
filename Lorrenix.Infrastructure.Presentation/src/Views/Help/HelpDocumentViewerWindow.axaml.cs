/*
 * Shows a help document and, when the window opens, has a HelpDocumentViewerViewModel data context
 * load its content asynchronously.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Data;
using Avalonia.Media;
using Lorrenix.Infrastructure.Presentation.ViewModels.Help;
using Markdown.Avalonia;
using ColorTextBlock.Avalonia;

namespace Lorrenix.Infrastructure.Presentation.Views.Help;

public partial class HelpDocumentViewerWindow : Window
{
    public HelpDocumentViewerWindow()
    {
        InitializeComponent();
        // The check runs at open time, so a DataContext assigned after construction but before
        // showing is still used.
        Opened += async (_, _) =>
        {
            if (DataContext is HelpDocumentViewerViewModel vm)
                await vm.LoadAsync();
        };
    }
}
