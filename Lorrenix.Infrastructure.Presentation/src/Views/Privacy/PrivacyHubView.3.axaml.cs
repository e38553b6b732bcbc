/*
 * Part of the privacy hub view: it refreshes the overview section when F5 is pressed, takes
 * keyboard focus once on its first attachment so that key presses reach it, and holds a shared
 * template that shows values as text through EnumConverter.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using FluentIcons.Avalonia;
using FluentIcons.Common;
using Lorrenix.Infrastructure.Presentation.Controls;
using Lorrenix.Infrastructure.Presentation.Converters;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.Services.Diagnostics;
using Lorrenix.Infrastructure.Presentation.Services.Theming;
using Lorrenix.Infrastructure.Presentation.State;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy;
using Lorrenix.Infrastructure.Presentation.ViewModels.Privacy.Components;
using Lorrenix.Infrastructure.Presentation.Views.Privacy.Components;
using Lorrenix.Infrastructure.Presentation.Views.Components;

namespace Lorrenix.Infrastructure.Presentation.Views.Privacy;

public partial class PrivacyHubView : UserControl
{
    /// <summary>
    /// One static template for the whole class; each TextBlock it builds binds its text to its own
    /// data context through EnumConverter.
    /// </summary>
    private static readonly FuncDataTemplate<object> EnumValueTemplate = new((_, _) =>
        new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding
            {
                Converter = EnumConverter.Instance,
            },
        });

    public PrivacyHubView()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.OnDataContextChanged;
        this.AttachedToVisualTree += this.OnAttachedToVisualTree;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        // Keys do nothing unless the data context is a PrivacyHubViewModel; the base handler has
        // already run either way.
        if (this.DataContext is not PrivacyHubViewModel { } vm)
        {
            return;
        }

        if (e.Key == Key.F5)
        {
            // The refresh task is discarded so the key handler stays synchronous, and marking the
            // event handled stops F5 from bubbling further.
            _ = vm.Overview.RefreshAsync();
            e.Handled = true;
        }
    }

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // Unsubscribing first limits the focus grab to the first attachment, so later
        // re-attachments leave focus where it is.
        this.AttachedToVisualTree -= this.OnAttachedToVisualTree;
        this.Focus();
    }
}
