/*
 * Progress goes out in the order Connecting, then throttled Downloading reports, Verifying and
 * Completed, and the Verifying and Completed reports always carry 100 percent. Network failures
 * and checksum mismatches come back as ErrorOr errors, while cancellation is rethrown once the
 * partial file is deleted. The hash is built in the same pass that writes the file, so the file is
 * never read back from disk.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using ErrorOr;
using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// Downloads a model file to "&lt;destination&gt;.part" while hashing it, then checks the SHA-256
/// and only then moves it into place. With no expected hash given, the one published beside the
/// file ("&lt;url&gt;.sha256") is used. A failed or cancelled download leaves nothing behind.
/// </summary>
public sealed class ModelDownloadService : IModelDownloadService
{
    /// <summary>
    /// Downloading reports are throttled to at most one per 250 ms, so a fast link does not flood
    /// the UI thread.
    /// </summary>
    private static readonly TimeSpan ReportInterval = TimeSpan.FromMilliseconds(250);
    private readonly HttpClient _http;

    /// <summary>
    /// With an infinite client timeout, only the cancellation token can stop a long transfer.
    /// </summary>
    public ModelDownloadService() : this(new HttpClient { Timeout = Timeout.InfiniteTimeSpan }) { }

    public ModelDownloadService(HttpClient http) => _http = http;

    public async Task<ErrorOr<Success>> DownloadFileAsync(
        Uri url,
        string destinationPath,
        string expectedSha256,
        IProgress<ModelDownloadProgress> progress,
        CancellationToken cancellationToken)
    {
        progress.Report(new ModelDownloadProgress(0, null, null, null, DownloadPhase.Connecting));
        var partPath = destinationPath + ".part";
        try
        {
            // A blank argument means the checksum is fetched first. If no checksum can be found,
            // the download never starts.
            var expected = string.IsNullOrWhiteSpace(expectedSha256)
                ? await GetPublishedSha256Async(url, cancellationToken)
                : expectedSha256.Trim();
            if (expected is null)
                return Error.Failure("ModelDownload.NoChecksum", "Impronta SHA-256 del modello non disponibile.");

            // ResponseHeadersRead returns once the headers arrive, so the body is streamed instead
            // of being buffered in memory.
            using var response = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return Error.Failure("ModelDownload.Http", $"Download non riuscito: HTTP {(int)response.StatusCode}.");

            // The length is null when the server sends no Content-Length header, and then no
            // percent is reported.
            var total = response.Content.Headers.ContentLength;
            // GetFullPath makes sure a bare file name still has a parent directory to create.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationPath))!);
            using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            long received = 0;
            var clock = Stopwatch.StartNew();
            var lastReport = TimeSpan.Zero;
            await using (var source = await response.Content.ReadAsStreamAsync(cancellationToken))
            await using (var target = new FileStream(partPath, FileMode.Create, FileAccess.Write, FileShare.None, 1 << 16, useAsync: true))
            {
                var buffer = new byte[1 << 16];
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                    hash.AppendData(buffer, 0, read);
                    received += read;
                    // For example, chunks that arrive at 100, 260 and 400 ms produce reports only
                    // at 100 ms and 400 ms.
                    if (clock.Elapsed - lastReport >= ReportInterval)
                    {
                        lastReport = clock.Elapsed;
                        progress.Report(Downloading(received, total, clock.Elapsed));
                    }
                }
            }
            // This report is not throttled, so the last chunks are counted even if they arrived
            // within the final 250 ms.
            progress.Report(Downloading(received, total, clock.Elapsed));

            progress.Report(new ModelDownloadProgress(received, total, 100, null, DownloadPhase.Verifying));
            // ToHexString gives uppercase hex, which is why the comparison ignores case against
            // published lowercase hashes.
            var actual = Convert.ToHexString(hash.GetHashAndReset());
            if (!actual.Equals(expected, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(partPath);
                return Error.Validation("ModelDownload.ChecksumMismatch",
                    "Il file scaricato non corrisponde all'impronta SHA-256 attesa.");
            }

            // The file is renamed only after it is verified, so a file at the destination path is
            // always a complete, matching download. Any older file there is replaced.
            File.Move(partPath, destinationPath, overwrite: true);
            progress.Report(new ModelDownloadProgress(received, total, 100, null, DownloadPhase.Completed));
            return Result.Success;
        }
        catch (HttpRequestException ex)
        {
            File.Delete(partPath);
            return Error.Failure("ModelDownload.Http", $"Download non riuscito: {ex.Message}");
        }
        catch (OperationCanceledException)
        {
            File.Delete(partPath);
            throw;
        }
    }

    /// <summary>The first word of "&lt;url&gt;.sha256" (as sha256sum writes it), or null when it is not published.</summary>
    private async Task<string?> GetPublishedSha256Async(Uri url, CancellationToken cancellationToken)
    {
        using var response = await _http.GetAsync(new Uri(url + ".sha256"), cancellationToken);
        if (!response.IsSuccessStatusCode) return null;
        var text = await response.Content.ReadAsStringAsync(cancellationToken);
        // Splitting on whitespace turns "ab12  model.gguf" into "ab12". An empty body gives null,
        // which leads to the NoChecksum error.
        return text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
    }

    /// <summary>
    /// Receiving 50 MB of 200 MB in 10 s gives 25 percent and a speed in bytes per second. A total
    /// of zero or null gives a null percent.
    /// </summary>
    private static ModelDownloadProgress Downloading(long received, long? total, TimeSpan elapsed) =>
        new(received, total,
            total is > 0 ? received * 100d / total.Value : null,
            elapsed.TotalSeconds > 0 ? received / elapsed.TotalSeconds : null,
            DownloadPhase.Downloading);
}
