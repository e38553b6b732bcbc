// Stands in for Lifter.Avalonia: shows IDialogService confirmations as modal Avalonia windows built
// in code, owned by the desktop lifetime's MainWindow, and registers the service.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Lifter.Core.Dialog;
using Microsoft.Extensions.DependencyInjection;

namespace Lifter.Avalonia;

public static class AvaloniaDialogServiceExtensions
{
    public static IServiceCollection AddAvaloniaDialogService(this IServiceCollection services)
    {
        services.AddSingleton<IDialogService, AvaloniaDialogService>();
        return services;
    }
}

public sealed class AvaloniaDialogService : IDialogService
{
    public Task<DialogResult> ShowConfirmAsync(
        string title,
        string message,
        DialogOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        options ??= new DialogOptions();
        if (Dispatcher.UIThread.CheckAccess())
            return ShowOnUiThreadAsync(title, message, options, cancellationToken);
        return Dispatcher.UIThread.InvokeAsync(() => ShowOnUiThreadAsync(title, message, options, cancellationToken));
    }

    private static async Task<DialogResult> ShowOnUiThreadAsync(
        string title, string message, DialogOptions options, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var window = BuildWindow(title, message, options);
        // Cancelling the caller's token closes the dialog as declined.
        using var registration = cancellationToken.Register(
            () => Dispatcher.UIThread.Post(() => window.Close(false)));

        var owner = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        bool confirmed;
        if (owner is { IsVisible: true })
        {
            confirmed = await window.ShowDialog<bool>(owner);
        }
        else
        {
            // No visible main window to own the dialog: show it on its own and wait for it to close.
            var closed = new TaskCompletionSource<bool>();
            window.Closed += (_, _) => closed.TrySetResult(window.Tag is true);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
            confirmed = await closed.Task;
        }

        return new DialogResult(confirmed);
    }

    private static Window BuildWindow(string title, string message, DialogOptions options)
    {
        var window = new Window
        {
            Title = title,
            Width = 440,
            MinHeight = 140,
            SizeToContent = SizeToContent.Height,
            CanResize = false,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 8
        };

        var ok = new Button { Content = options.OkText ?? "OK", IsDefault = true, MinWidth = 80 };
        ok.Click += (_, _) => Close(window, true);
        buttons.Children.Add(ok);

        if (options.ButtonSet == DialogButtonSet.OkCancel)
        {
            var cancel = new Button { Content = options.CancelText ?? "Annulla", IsCancel = true, MinWidth = 80 };
            cancel.Click += (_, _) => Close(window, false);
            buttons.Children.Insert(0, cancel);
        }

        window.Content = new StackPanel
        {
            Margin = new Thickness(20),
            Spacing = 16,
            Children =
            {
                new TextBlock { Text = title, FontSize = 16, FontWeight = FontWeight.SemiBold, TextWrapping = TextWrapping.Wrap },
                new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
                buttons
            }
        };
        return window;
    }

    private static void Close(Window window, bool confirmed)
    {
        window.Tag = confirmed;
        window.Close(confirmed);
    }
}
