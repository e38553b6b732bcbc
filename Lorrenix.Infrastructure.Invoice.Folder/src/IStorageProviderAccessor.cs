/*
 * Supplies a storage provider, which may be null when unavailable.
 */
using Avalonia.Platform.Storage;

namespace Lorrenix.Infrastructure.Invoice.Folder;

public interface IStorageProviderAccessor
{
    IStorageProvider? GetStorageProvider();
}
