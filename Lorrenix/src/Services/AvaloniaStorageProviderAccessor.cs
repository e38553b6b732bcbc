using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Lorrenix.Infrastructure.Invoice.Folder;

namespace Lorrenix.Services;

/// <summary>
/// Avalonia-based <see cref="IStorageProviderAccessor"/>. Returns the main
/// window's storage provider (needed for <c>SaveFilePickerAsync</c>).
/// </summary>
internal sealed class AvaloniaStorageProviderAccessor : IStorageProviderAccessor
{
    /// <summary>
    /// Returns null outside a classic desktop lifetime or before a main window exists, so callers
    /// must handle null.
    /// </summary>
    public IStorageProvider? GetStorageProvider()
    {
        var app = Avalonia.Application.Current;
        if (app?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            return null;
        return desktop.MainWindow?.StorageProvider;
    }
}
