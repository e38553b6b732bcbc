/*
 * Describes one downloadable model variant with its RAM needs, file and checksum, and can build a
 * download descriptor from it.
 */
namespace Lorrenix.Application.Help;

public sealed record LlmModelVariant(
    string Id,
    string FamilyName,
    string QuantLabel,
    string QualityLabel,
    int MinRamGb,
    string FileName,
    Uri DownloadUrl,
    long ExpectedSizeBytes,
    LlmChatFormat ChatFormat,
    string? ExpectedSha256 = null,
    string Description = "")
{
    public string DisplayName => $"{FamilyName} · {QualityLabel}";

    /// <summary>
    /// The caller supplies the destination path, and FileName is not used here.
    /// </summary>
    public LlmModelInfo ToModelInfo(string destinationPath) =>
        new(DownloadUrl, destinationPath, ExpectedSha256, ExpectedSizeBytes);
}
