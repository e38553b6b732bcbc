// Stands in for the model download host (LLM / help model files of the model catalog): serves the
// files of a local directory by path, with range requests, and each file's SHA-256 at <path>.sha256.
// Prefix /models.
using System.Security.Cryptography;

namespace Lorrenix.Stubs.Servers;

internal static class ModelDownload
{
    public static void MapModelDownload(this WebApplication app, string modelsDir)
    {
        var root = Path.GetFullPath(modelsDir);

        app.MapMethods("/models/{**path}", ["GET", "HEAD"], async (string path) =>
        {
            var wantsHash = path.EndsWith(".sha256", StringComparison.OrdinalIgnoreCase);
            var file = Path.GetFullPath(Path.Combine(root, wantsHash ? path[..^".sha256".Length] : path));
            // Only files inside the directory are served.
            if (!file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
                return Results.NotFound();
            if (!wantsHash)
                return Results.File(file, "application/octet-stream", Path.GetFileName(file), enableRangeProcessing: true);
            await using var s = File.OpenRead(file);
            var hash = Convert.ToHexString(await SHA256.HashDataAsync(s)).ToLowerInvariant();
            return Results.Text($"{hash}  {Path.GetFileName(file)}\n", "text/plain");
        });
    }
}
