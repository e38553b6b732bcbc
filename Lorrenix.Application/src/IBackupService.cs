/*
 * Exports one company or a full backup to a path, and imports from a path, reporting failure
 * through ErrorOr.
 */
using ErrorOr;

namespace Lorrenix.Application;

public interface IBackupService
{
    Task ExportCompanyAsync(string destinationPath, CancellationToken ct = default);
    Task ExportFullAsync(string destinationPath, CancellationToken ct = default);
    Task<ErrorOr<Success>> ImportAsync(string sourcePath, CancellationToken ct = default);
}
