using Lorrenix.Infrastructure.Invoice.Folder;

namespace Lorrenix.Services;

/// <summary>
/// Stores the user-selected folder bookmark as a plain text file in the platform's application data directory.
/// </summary>
internal sealed class FileFolderBookmarkStore : IFolderBookmarkStore
{
    private readonly string _filePath;

    /// <summary>
    /// Creates the store using the platform application-data directory.
    /// </summary>
    public FileFolderBookmarkStore()
    {
        // The folder is created eagerly, so construction fails if application data is not
        // writable.
        var folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix");
        Directory.CreateDirectory(folder);
        _filePath = Path.Combine(folder, "folder_bookmark.txt");
    }

    /// <inheritdoc />
    public async Task<string?> GetBookmarkAsync(CancellationToken cancellationToken = default)
    {
        if (!File.Exists(_filePath))
            return null;

        var stored = await File.ReadAllTextAsync(_filePath, cancellationToken);
        // Whitespace-only content counts as no bookmark, and surrounding whitespace is trimmed
        // from the stored value.
        return string.IsNullOrWhiteSpace(stored) ? null : stored.Trim();
    }

    /// <inheritdoc />
    public Task SaveBookmarkAsync(string bookmark, CancellationToken cancellationToken = default)
    {
        // This overwrites any previous bookmark; saving an empty string reads back later as null.
        return File.WriteAllTextAsync(_filePath, bookmark, cancellationToken);
    }

    /// <inheritdoc />
    public Task ClearBookmarkAsync(CancellationToken cancellationToken = default)
    {
        // Clearing a missing file is a no-op; the work runs synchronously, and the cancellation
        // token is never checked.
        if (File.Exists(_filePath))
            File.Delete(_filePath);
        return Task.CompletedTask;
    }
}
