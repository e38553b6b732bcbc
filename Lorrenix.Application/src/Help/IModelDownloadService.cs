/*
 * Downloads a URL to a path, checks it against an expected SHA-256 hash and reports progress;
 * DownloadPhase names the stages.
 */
using ErrorOr;

namespace Lorrenix.Application.Help;

public interface IModelDownloadService
{
    Task<ErrorOr<Success>> DownloadFileAsync(
        Uri url,
        string destinationPath,
        string expectedSha256,
        IProgress<ModelDownloadProgress> progress,
        CancellationToken cancellationToken);
}

public enum DownloadPhase { Connecting, Downloading, Verifying, Completed }
