using System.Text.Json;
using Lorrenix.Licensing.Model;

namespace Lorrenix.Licensing.Storage;

public interface ILicenseStore
{
    /// <summary>The stored licence, or null when there is none or it cannot be read.</summary>
    Task<SignedLicense?> LoadAsync(CancellationToken ct = default);

    Task SaveAsync(SignedLicense license, CancellationToken ct = default);
}

/// <summary>
/// Keeps the signed licence as JSON in one file (license.json beside the user's master database).
/// The file holds only what the server signed, so an edited payload fails verification.
/// </summary>
public sealed class FileLicenseStore : ILicenseStore
{
    private readonly string _path;

    public FileLicenseStore(string path) => _path = path;

    public async Task<SignedLicense?> LoadAsync(CancellationToken ct = default)
    {
        if (!File.Exists(_path)) return null;
        try
        {
            await using var stream = File.OpenRead(_path);
            return await JsonSerializer.DeserializeAsync<SignedLicense>(stream, cancellationToken: ct);
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    public async Task SaveAsync(SignedLicense license, CancellationToken ct = default)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path))!);
        // Written to a temporary file first, so a failed write never leaves half a licence.
        var tmp = _path + ".tmp";
        await using (var stream = File.Create(tmp))
            await JsonSerializer.SerializeAsync(stream, license, cancellationToken: ct);
        File.Move(tmp, _path, overwrite: true);
    }
}
