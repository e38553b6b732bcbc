/*
 * Reads, saves and clears the stored bookmark string for the invoice folder.
 */
namespace Lorrenix.Infrastructure.Invoice.Folder;

public interface IFolderBookmarkStore
{
    Task<string?> GetBookmarkAsync(CancellationToken cancellationToken = default);

    Task SaveBookmarkAsync(string bookmark, CancellationToken cancellationToken = default);

    Task ClearBookmarkAsync(CancellationToken cancellationToken = default);
}
